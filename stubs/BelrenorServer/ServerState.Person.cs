// Stand-in for the Belrenor JSON server that the syvinor app talks to: what it keeps about people besides follows
// (blocks, waves, shakes of inactive people) and what it works out from users and places (inactive, latest place).
namespace BelrenorServer
{
    public partial class ServerState
    {
        public readonly HashSet<(string Blocker, string Blocked)> Blocks = new HashSet<(string, string)>();      // people_block
        public readonly List<(string From, string To, DateTime When)> Waves = new List<(string, string, DateTime)>();  // people_wave
        public readonly HashSet<(string Shaker, string Zombie)> ZombieShakes = new HashSet<(string, string)>();  // zombie_shake

        /// <summary>An inactive person ("zombie"): one who has posted no photo (posting one makes them active again).</summary>
        public bool IsZombie(User u) => !Places.Values.Any(p => p.UserId == u.Id);

        /// <summary>zombie_activity for the viewer: "1" while the person is inactive and the viewer has not shaken them.</summary>
        public string ZombieActivity(User viewer, User u) =>
            viewer.Id != u.Id && IsZombie(u) && !ZombieShakes.Contains((viewer.Id, u.Id)) ? "1" : "0";

        public bool Blocked(User blocker, User blocked) => Blocks.Contains((blocker.Id, blocked.Id));

        /// <summary>The person's places, newest first.</summary>
        public List<Place> PlacesOf(User u) =>
            Places.Values.Where(p => p.UserId == u.Id).OrderByDescending(p => p.Created).ThenByDescending(p => int.TryParse(p.Id, out int n) ? n : 0).ToList();
    }
}
