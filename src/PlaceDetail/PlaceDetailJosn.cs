/*
 * Plain data holders for two response shapes about a place: a detail reply and a comment-page
 * reply, each with rsp and id at the top and a data object beneath. The detail's data nests the
 * place record, with its picture array, next to a comment block. The comment reply's data carries
 * only the paging flag, the total and the comment array. Every scalar, counts and flags included,
 * is a string, so readers must parse numbers themselves.
 */
using System;
using syvinor.Misc.ClassDataModel;

namespace syvinor.PlaceDetail
{
    public class PlaceDetailJosn
    {
        public String rsp;
        public String id;
        public String is_fav;
        public PlaceDetailJosnData data;
    }

    public class PlaceCommentJosn
    {
        public String rsp;
        public String id;
        public PlaceCommentJosnData data;
    }

    /// <summary>
    /// Uses the same element type as PlaceDetailJosnDataComments.commentarray, so comments from
    /// either reply have one shape.
    /// </summary>
    public class PlaceCommentJosnData
    {
        public String havenextpage;
        public String total;
        public PlaceDetailJosnDataCommentsArray[] commentarray;
    }

    public class PlaceDetailJosnData
    {
        public String havenextpage;
        public PlaceDetailJosnDataPlaceData placedata;
        public PlaceDetailJosnDataComments comments;
        public String tag;
    }

    /// <summary>
    /// Flag fields hold their codes as strings (for example "1"), and any field never assigned
    /// stays null rather than taking a default.
    /// </summary>
    public class PlaceDetailJosnDataPlaceData
    {
        public String id;
        public String name;//地点名称
        public String latitude;//纬度   
        public String longitude;//经度 
        public String user_id;//发布用户id
        public String display_name;//发布用户昵称
        public String creator_thumbnail_url;//发布用户小微缩图
        public String distance;//距离
        public String description;//地点描述
        public String folder;//专辑
        public String category;//分类
        public String permissions;//权限 1私密 不填公开
        public String address;//地点地址
        public String creation_datetime;//发布时间,前端组合 sfld formattime
        public String locdesc;
        public String forward_count;//收到转发数
        public String comment_count;//评论
        public String good_count;//点赞次数
        public String comment_good;//更多页面显示的评论点赞次数
        public String platform;//5为特效 3为音频
        public String is_tortabex_vip;//是否VIP 1:是
        public String is_recommended;//推荐页面用到 用户加V 1:是
        public String share_msg;//推荐页面用到 用户推荐语
        public String tags;//标签
        public String is_organization;//推荐页面用到   是否为机构 1:是
        public String play_count;//  播放数
        public String audio_length;//  音频时长
        public String audio;//   音频资源
        public String is_super_star;//   人气王 1:是
        public String is_play; //特效 是否可以播放: 0可以
        public String target_platform_new;//区分是不是触达触发特效 1: 触达效果
        public String[] target_tag_new;
        public String target_effect_type_name;
        public PlaceDetailJosnDataPlaceDataPicarry[] picarray;//图片详情
    }

    public class PlaceDetailJosnDataPlaceDataTags
    {
        public String tag;
    }

    public class PlaceDetailJosnDataComments
    {
        public String picid;
        public String total;
        public String havenextpage;
        public PlaceDetailJosnDataCommentsArray[] commentarray;//更多评论相关

    }
    public class PlaceDetailJosnDataPlaceDataPicarry
    {
        public String picid;
        public String thumbnail_url;//小图
        public String picurl;//大图
        public String delurl;//真实图片路径
        /// <summary>
        /// Splitting on ';' yields one entry per tag, but an empty string splits into a single
        /// empty entry, so readers who want no tags must drop empty entries.
        /// </summary>
        public String tags;//照片标签以分号分隔
        public String rating;//图片评价平分,分享&感觉再次收集量
    }
}
