/*
 * Posts photos and voice notes to the JSON server as multipart/form-data and reports each reply to
 * an INetCallBack under a request id. The public methods take a fresh id, build the JSON command
 * and hand Upload the isolated-storage files. Upload assembles the whole body in memory and posts
 * it asynchronously, and HandleResponse or Fail then move the result onto the UI thread.
 * GetAddPlace chains two requests by passing an AddPlaceCallBack as the callback, so the page
 * hears back only when the posting step ends.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Windows;
using syvinor.Camera;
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
        /// <summary>
        /// Shared by every instance and incremented before use, so the first id handed out is
        /// 10001.
        /// </summary>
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
            // For id 10001, the command starts {"id":"10001","cmd":"people_uploadhead", followed
            // by NetWork.requestHead, the session sid and an empty data object.
            string json = "{\"id\":\"" + id + "\",\"cmd\":\"people_uploadhead\"," + NetWork.requestHead
                + "\"sid\":\"" + app.login.data.sid + "\",\"data\":{}}";
            Upload(id, json, new[] { "file" }, new[] { ConstData.tmpChooseImgName }, new[] { "image/jpeg" });
            return id;
        }

        /// <summary>
        /// 上传独立存储中的照片tmpChooseImg.jpg和录音tmpAudio.wav，服务器返回它们的地址（MediaImageJson），返回请求编号
        /// </summary>
        public int UploadImageMedia()
        {
            int id = ++requestId;
            // The reply, a MediaImageJson, carries the URLs of both uploaded files.
            Upload(id, MediaJson(id), new[] { "file", "audio" }, new[] { ConstData.tmpChooseImgName, ConstData.tmpAudioName }, new[] { "image/jpeg", "audio/wav" });
            return id;
        }

        /// <summary>
        /// 上传照片tmpChooseImg.jpg，再用v2_place_addpicdetail发布（没有录音），发布完成时以返回的请求编号回调
        /// </summary>
        public int GetAddPlace(string title, string tags, string connect_list, bool setLocation, string loc_desc, bool isBlur, bool isRotate,
            int effect, double lat, double lon, string is_album, string is_frame)
        {
            int id = ++requestId;
            // addPlace receives the upload reply, and send then calls v2_place_addpicdetail with
            // addPlace again as the callback, so one object sees both steps.
            AddPlaceCallBack addPlace = new AddPlaceCallBack(back, id);
            addPlace.send = file => app.netWork.v2_place_addpicdetail(file, "", 0, title, tags, connect_list, setLocation, loc_desc,
                isBlur, isRotate, effect, lat, lon, is_album, is_frame, addPlace);
            // A separate NetUploadImg is used so that the upload reply goes to addPlace and not to
            // this instance's page callback.
            new NetUploadImg(addPlace, app).Upload(id, MediaJson(id), new[] { "file" }, new[] { ConstData.tmpChooseImgName }, new[] { "image/jpeg" });
            return id;
        }

        private string MediaJson(int id)
        {
            return "{\"id\":\"" + id + "\",\"cmd\":\"v2_place_uploadmedia\"," + NetWork.requestHead
                + "\"sid\":\"" + app.login.data.sid + "\",\"data\":{\"uid\":\"" + app.login.data.USER_ID + "\"}}";
        }

        /// <summary>
        /// GetAddPlace的两步：照片上传完成后发布，发布完成（或失败）时以上传的编号回调页面
        /// </summary>
        private class AddPlaceCallBack : INetCallBack
        {
            private readonly INetCallBack back;
            private readonly int id;
            /// <summary>
            /// Stays false until the first successful reply, which is the upload's; every later
            /// success is the posting reply.
            /// </summary>
            private bool uploaded;
            public Func<string, int> send;

            public AddPlaceCallBack(INetCallBack back, int id)
            {
                this.back = back;
                this.id = id;
            }

            public void ProgressCallBack(Stream stream, int reqId)
            {
                if (uploaded)
                {
                    // Reports under the upload id that GetAddPlace returned, not under the posting
                    // request's reqId.
                    back.ProgressCallBack(stream, id);
                    return;
                }
                uploaded = true;
                // Reads the file URL from the upload reply and starts the posting step; the page
                // hears nothing yet.
                MediaImageJson media = (MediaImageJson)new DataContractJsonSerializer(typeof(MediaImageJson)).ReadObject(stream);
                send(media.data.file);
            }

            public bool ProgressCallBackFail(JosnCallBackData data, int reqId)
            {
                // A failure in either step goes straight to the page under the upload id, which
                // ends the chain.
                return back.ProgressCallBackFail(data, id);
            }
        }

        private void Upload(int id, string json, string[] fields, string[] files, string[] types)
        {
            // The boundary changes with the clock: ----belrenor followed by the current tick count
            // in hex.
            string boundary = "----belrenor" + DateTime.Now.Ticks.ToString("x");
            MemoryStream body = new MemoryStream();
            // The json part comes first, followed by one part per entry of fields, files and
            // types, which must be parallel arrays of equal length.
            WritePart(body, boundary, "Content-Disposition: form-data; name=\"json\"\r\n\r\n", Encoding.UTF8.GetBytes(json));
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                for (int i = 0; i < fields.Length; i++)
                {
                    // A missing file throws out of Upload itself, before any request is sent,
                    // rather than reaching Fail.
                    using (IsolatedStorageFileStream file = store.OpenFile(files[i], FileMode.Open, FileAccess.Read))
                    {
                        MemoryStream data = new MemoryStream();
                        // Each file is copied fully into memory, so the body holds all the files
                        // at once.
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
            // The body is complete before the request stream opens; these callbacks run off the UI
            // thread.
            request.BeginGetRequestStream(r =>
            {
                try
                {
                    using (Stream stream = request.EndGetRequestStream(r))
                    {
                        body.WriteTo(stream);
                    }
                    // The request and id travel in the async state, so HandleResponse can serve
                    // every upload.
                    request.BeginGetResponse(HandleResponse, new object[] { request, id });
                }
                catch (Exception)
                {
                    // Any failure getting or writing the request stream is reported through Fail.
                    Fail(id);
                }
            }, null);
        }

        private static void WritePart(Stream body, string boundary, string head, byte[] data)
        {
            byte[] start = Encoding.UTF8.GetBytes("--" + boundary + "\r\n" + head);
            body.Write(start, 0, start.Length);
            body.Write(data, 0, data.Length);
            // Each part ends with CRLF before the next boundary line.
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
                    // The whole reply is read on the background thread before switching to the UI
                    // thread.
                    response.GetResponseStream().CopyTo(ms);
                }
            }
            catch (Exception)
            {
                Fail(id);
                return;
            }
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                // The stream is rewound once to parse the rsp and msg envelope, then again so the
                // callback reads the full reply from the start.
                ms.Position = 0;
                JosnCallBackData data = (JosnCallBackData)new DataContractJsonSerializer(typeof(JosnCallBackData)).ReadObject(ms);
                ms.Position = 0;
                // Only rsp "1" counts as success.
                if (data.rsp == "1")
                {
                    back.ProgressCallBack(ms, id);
                }
                else if (!back.ProgressCallBackFail(data, id) && data.msg != null)
                {
                    // A false return from ProgressCallBackFail means the callback left the error
                    // to be shown here.
                    MessageBox.Show(data.msg);
                }
            });
        }

        private void Fail(int id)
        {
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                // Network and request-stream failures reach the callback as a synthetic reply with
                // rsp "0" and the NetworkError text; any the callback does not handle show a
                // message box.
                if (!back.ProgressCallBackFail(new JosnCallBackData { rsp = "0", id = id.ToString(), msg = AppResource.NetworkError }, id))
                {
                    MessageBox.Show(AppResource.NetworkError);
                }
            });
        }
    }
}
