// Stand-in for the Belrenor JSON server that the syvinor app talks to: what the camera's commands keep about a new
// place besides its title, tags, location, photo and voice note (how the photo was made and where it was shared).
namespace BelrenorServer
{
    public partial class Place
    {
        public List<string> SharedTo = new List<string>();   // the linked accounts it was also posted to (connect_list)
        public string Effect = "100";                         // the filter's id; 100 is the original
        public bool Blurred, Rotated, Framed, FromAlbum;
    }
}
