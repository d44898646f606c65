/*
 * Outcome of a photo save: success, missing image, or save error.
 */
using System.Security.Cryptography;


namespace syvinor.Misc
{
    public enum SavePhotoEnum
    {
        SaveSuccess,            //保存成功
        SaveFailNotExists,      //图片不存在
        SaveFailCanntSave,     //保存发生错误
    }
}
