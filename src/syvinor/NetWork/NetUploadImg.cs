using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Windows;
using syvinor.Misc;
using syvinor.Network;

namespace syvinor
{
    /// <summary>
    /// 上传请求的编号从这里开始，和NetWork的编号分开
    /// </summary>
    public enum RequestIdEnum
    {
        token = 1,
        upload = 10000
    }

    /// <summary>
    /// 上传图片：multipart/form-data提交到服务器，json为请求，file为图片
    /// </summary>
    public class NetUploadImg
    {
        private static int requestId = (int)RequestIdEnum.upload;
        private readonly INetCallBack back;
        private readonly App app;

        public NetUploadImg(INetCallBack back, App app)
        {
            this.back = back;
            this.app = app;
        }

        /// <summary>
        /// 上传独立存储中的tmpChooseImg.jpg作为头像，返回请求编号
        /// </summary>
        public int UploadHeadImage()
        {
            int id = ++requestId;
            string json = "{\"id\":\"" + id + "\",\"cmd\":\"people_uploadhead\"," + NetWork.requestHead
                + "\"sid\":\"" + app.login.data.sid + "\",\"data\":{}}";
            Upload(id, json, new[] { "file" }, new[] { ConstData.tmpChooseImgName }, new[] { "image/jpeg" });
            return id;
        }

        private void Upload(int id, string json, string[] fields, string[] files, string[] types)
        {
            string boundary = "----belrenor" + DateTime.Now.Ticks.ToString("x");
            MemoryStream body = new MemoryStream();
            WritePart(body, boundary, "Content-Disposition: form-data; name=\"json\"\r\n\r\n", Encoding.UTF8.GetBytes(json));
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                for (int i = 0; i < fields.Length; i++)
                {
                    using (IsolatedStorageFileStream file = store.OpenFile(files[i], FileMode.Open, FileAccess.Read))
                    {
                        MemoryStream data = new MemoryStream();
                        file.CopyTo(data);
                        WritePart(body, boundary, "Content-Disposition: form-data; name=\"" + fields[i] + "\"; filename=\"" + files[i]
                            + "\"\r\nContent-Type: " + types[i] + "\r\n\r\n", data.ToArray());
                    }
                }
            }
            byte[] end = Encoding.UTF8.GetBytes("--" + boundary + "--\r\n");
            body.Write(end, 0, end.Length);

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(new Uri(NetWork.JosnUrL));
            request.Method = "POST";
            request.UserAgent = NetWork.requestUA;
            request.ContentType = "multipart/form-data; boundary=" + boundary;
            request.BeginGetRequestStream(r =>
            {
                try
                {
                    using (Stream stream = request.EndGetRequestStream(r))
                    {
                        body.WriteTo(stream);
                    }
                    request.BeginGetResponse(HandleResponse, new object[] { request, id });
                }
                catch (Exception)
                {
                    Fail(id, null);
                }
            }, null);
        }

        private static void WritePart(Stream body, string boundary, string head, byte[] data)
        {
            byte[] start = Encoding.UTF8.GetBytes("--" + boundary + "\r\n" + head);
            body.Write(start, 0, start.Length);
            body.Write(data, 0, data.Length);
            body.Write(new byte[] { 13, 10 }, 0, 2);
        }

        private void HandleResponse(IAsyncResult r)
        {
            object[] state = (object[])r.AsyncState;
            HttpWebRequest request = (HttpWebRequest)state[0];
            int id = (int)state[1];
            MemoryStream ms = new MemoryStream();
            try
            {
                using (WebResponse response = request.EndGetResponse(r))
                {
                    response.GetResponseStream().CopyTo(ms);
                }
            }
            catch (Exception)
            {
                Fail(id, null);
                return;
            }
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                ms.Position = 0;
                JosnCallBackData data = (JosnCallBackData)new DataContractJsonSerializer(typeof(JosnCallBackData)).ReadObject(ms);
                ms.Position = 0;
                if (data.rsp == "1")
                {
                    back.ProgressCallBack(ms, id);
                }
                else if (!back.ProgressCallBackFail(data, id) && data.msg != null)
                {
                    MessageBox.Show(data.msg);
                }
            });
        }

        private void Fail(int id, JosnCallBackData data)
        {
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                if (!back.ProgressCallBackFail(new JosnCallBackData { rsp = "0", id = id.ToString(), msg = AppResource.NetworkError }, id))
                {
                    MessageBox.Show(AppResource.NetworkError);
                }
            });
        }
    }
}
