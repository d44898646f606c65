// Stand-in for the Belrenor JSON server that the syvinor app talks to: what the settings pages keep (privacy
// permissions, the account names of linked share accounts, the feedback sent).
namespace BelrenorServer
{
    public partial class User
    {
        public string Searchable = "TRUE", Permissions = "PUBLIC", LocPermissions = "PUBLIC";   // security_setpermissions / allpermissions
        public string Message0 = "1", Message1 = "1";
        public Dictionary<string, string> ConnectedAs = new Dictionary<string, string>();      // linked share account "en" -> its user name
    }

    /// <summary>A feedback text (support_feedback).</summary>
    public class Feedback
    {
        public string UserId;
        public string Text;
        public DateTime When = DateTime.Now;
    }

    public partial class ServerState
    {
        public readonly List<Feedback> Feedbacks = new List<Feedback>();
    }
}
