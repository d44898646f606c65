namespace syvinor.HomePage
{
    public class PeopleTagsJosn
    {
        public string rsp { get; set; }
        public PeopleTagsJosnData data { get; set; }
        public string id { get; set; }
    }
    public class PeopleTagsJosnData
    {
        public string[] hot_tag_list { get; set; }
        public string[] tag_list { get; set; }
        public string[] user_tag_list { get; set; }
        public string[] activity_tag_list { get; set; }
    }
}
