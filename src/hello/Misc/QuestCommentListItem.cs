using System;

namespace hello.Misc
{
    /// <summary>
    /// 评论页@好友列表项
    /// </summary>
    public class QuestCommentListItem
    {
    }
}
