/*
 * Builds JSON command bodies for a single HTTP POST endpoint and sends them through one shared
 * HttpWebRequest. Replies go back to the caller's INetCallBack, matched by the id that the server
 * echoes. Each public request method increments a static counter and formats a body of the form
 * json={"id":…,"cmd":…,headers,sid,"data":{…}}. It then hands a NetPackage to AddRequest, which
 * aborts any request in flight, leaves this package as the only one queued, starts the timeout
 * timer and begins writing the body. RequestProceed sends the body and asks for the response,
 * handleResponse decodes it on the UI dispatcher, and timer_Tick reports a failure if no reply
 * comes in time. The constructor has to run and SetENLanguage has to be called before the header
 * fragment is non-empty, and app has to be assigned before any method that reads app.login or
 * app.tudingpush.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Diagnostics;
using System.Net;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Controls;
using System.Runtime.Serialization.Json;
using System.Runtime.Serialization;
using Microsoft.Phone.Info;
using syvinor.Misc;


namespace syvinor.Network
{
    /// <summary>
    /// One pending request: the id the server is expected to echo back, the complete form body to
    /// POST, and the callback that receives the decoded reply or the failure.
    /// </summary>
    class NetPackage
    {
        /// <summary>
        /// Compared against the integer parsed from the "id" field of the reply. A reply whose id
        /// matches no queued package is decoded but delivered to nobody.
        /// </summary>
        public int requestId;
        /// <summary>
        /// Besides being the body that gets written, this string is compared in AddRequest to drop
        /// a repeated identical request while the current one already has a response.
        /// </summary>
        public string requestStr;
        /// <summary>
        /// handleResponse checks for null before calling ProgressCallBack or ProgressCallBackFail.
        /// A ProgressCallBackFail result of true means the callback has dealt with the error
        /// itself, so no message box is shown.
        /// </summary>
        public INetCallBack back;
    }

    /// <summary>
    /// 网络访问的类
    /// </summary>
    public class NetWork
    {
        /// <summary>
        /// 服务器地址
        /// </summary>
        public const string JosnUrL = "http://api.belrenor.example/belrenor/index.php";
        public const string requestUAWithoutOS = "WP/2.2.3(customerid=tortabex, variant=cots, machineuid=268459874";
        /// <summary>
        /// Empty until the constructor fills it with the headers object that carries the Chinese
        /// language tag. SetENLanguage copies it into requestHead.
        /// </summary>
        public static string requestHeadZH = "";
        /// <summary>
        /// Empty until the constructor fills it with the headers object that carries the English
        /// language tag. SetENLanguage copies it into requestHead.
        /// </summary>
        public static string requestHeadUS = "";
        /// <summary>
        /// Static initialisers run in order, so this captures requestHeadZH while it is still the
        /// empty string. Reassigning requestHeadZH later does not change this field, and every body
        /// is built without a headers object until SetENLanguage has been called after a
        /// constructor.
        /// </summary>
        public static string requestHead = requestHeadZH;
        /// <summary>
        /// Rebuilt by every constructor call. Because it is static, all instances and all later
        /// ResetRequest calls use the value from the most recent constructor.
        /// </summary>
        public static string requestUA = null;

        /// <summary>
        /// Starts by closing the quoted ua value, adds the lang key, then closes the headers object
        /// and ends with a comma. That lets the fragment sit directly between "cmd" and the next
        /// key of the outer object.
        /// </summary>
        string headLangZh = "\",\"lang\":\"zh-chs\"},";
        /// <summary>
        /// Same shape as headLangZh, with the English language tag.
        /// </summary>
        string headLangUS = "\",\"lang\":\"en-us\"},";

        /// <summary>
        /// 服务器带回的数据
        /// </summary>
        JosnCallBackData responseData;

        /// <summary>
        /// Set from the return value of ProgressCallBackFail while a reply is processed, and reset
        /// to false at the start of each reply. When true, the server's msg is not shown to the
        /// user.
        /// </summary>
        bool isFailHandled = false;  
        /// <summary>
        /// 访问请求
        /// </summary>
        public HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(new Uri(JosnUrL));
        /// <summary>
        /// 用于获取ua头中手机操作系统的版本号
        /// </summary>
        string version = Environment.OSVersion.ToString();

        /// <summary>
        /// 现在网络请求队列，必须等上一个请求回复后，才能进行下一个请求
        /// </summary>
        List<NetPackage> pkgs = new List<NetPackage>();

        /// <summary>
        /// 一个30秒的timer，如果服务器没有回应，那就跳出来
        /// </summary>
        public DispatcherTimer timer = new DispatcherTimer();
        /// <summary>
        /// Must be set by the owner after construction. Most request methods dereference
        /// app.login.data for sid and USER_ID, and the login methods read app.tudingpush, so a null
        /// value throws in those methods.
        /// </summary>
        public App app = null;

        /// <summary>
        /// 构造函数，构造用来访问一个请求
        /// </summary>
        public NetWork()
        {
            // The user agent adds the OS version, device manufacturer and device name from
            // DeviceStatus to a fixed prefix. The same string goes into the User-Agent header and
            // into the ua field of the JSON headers object.
            requestUA = "WP/2.2.3(customerid=tortabex, variant=cots, machineuid=268459874,osversion="+Environment.OSVersion.ToString()+",manufacturer="+DeviceStatus.DeviceManufacturer+",devicetype="+DeviceStatus.DeviceName+")";
            // For example, with a UA of U this yields "headers":{"ua":"U","lang":"zh-chs"},
            // followed by a comma, ready to be placed after the cmd key.
            requestHeadZH = "\"headers\":{\"ua\":\"" + requestUA + headLangZh;
            requestHeadUS = "\"headers\":{\"ua\":\"" + requestUA + headLangUS;
            // These settings apply only to the initial request object. ResetRequest builds the
            // next one with its own similar list, which also adds gzip/deflate Accept-Encoding
            // when no debugger is attached.
            webRequest.AllowAutoRedirect = true;
            webRequest.Method = "POST";
            webRequest.UserAgent = NetWork.requestUA;
            webRequest.Accept = "*/*";
            webRequest.ContentType = "application/x-www-form-urlencoded";
            // The interval is ConstData.NETWORKTIMER seconds. Each AddRequest restarts the timer,
            // so the timeout counts from the most recent send, not from the first.
            timer.Interval = TimeSpan.FromSeconds(ConstData.NETWORKTIMER);
            // Subscribed once per instance. Constructing several NetWork objects gives each its
            // own timer and queue, but they share the static UA, header and id fields.
            timer.Tick += new EventHandler(timer_Tick);
        }

        /// <summary>
        /// Copies one of the two prebuilt header fragments into the static requestHead used by
        /// every request builder. Calling it before any constructor has run copies an empty string.
        /// </summary>
        public void SetENLanguage(bool isUS)
        {
            if (isUS)
            {
                NetWork.requestHead = requestHeadUS;
            }
            else
            {
                NetWork.requestHead = requestHeadZH;
            }
        }
    
        /// <summary>
        /// 发送超时的Debug处理
        /// </summary>
        public void timer_Tick(object sender, EventArgs e)
        {
            // The work is posted to the UI dispatcher because it shows message boxes and touches
            // pkgs, which handleResponse also changes on that thread. handleResponse calls this
            // method directly with null arguments as its fallback for failed replies.
            Deployment.Current.Dispatcher.BeginInvoke(delegate()
            {
                try
                {
                    // Stopped first so a slow callback or message box cannot let the timer fire a
                    // second time for the same request.
                    timer.Stop();
                    // With no network, the user first sees the no-network tip. If the head
                    // callback returns true for the noNetError code, processing stops and the
                    // package stays queued; otherwise it falls through to the generic failure
                    // below.
                    if (!NetworkInterface.GetIsNetworkAvailable())
                    {
                        MessageBox.Show(AppResource.NoNetworkTips);
                        if (pkgs.Count > 0 && pkgs[0].back.ProgressCallBackFail(null, ConstData.noNetError))
                            return;
                    }
                    // Builds a reply the callback can treat like a server failure: rsp "0", the
                    // localized network-error text, and the id of the package that timed out. For
                    // package id 105, callBackData.id becomes "105".
                    if (pkgs.Count > 0)
                    {
                        if (pkgs[0] != null)
                        {
                            JosnCallBackData callBackData = new JosnCallBackData();
                            callBackData.rsp = "0";
                            callBackData.msg = AppResource.NetworkError;
                            callBackData.id = pkgs[0].requestId.ToString();
                            // The generic error box appears only when the callback does not report
                            // that it handled the failure. Either way the head package is removed,
                            // so a late server reply for it will find no match.
                            if (!pkgs[0].back.ProgressCallBackFail(callBackData, pkgs[0].requestId))
                                MessageBox.Show(AppResource.NetworkError);
                            pkgs.RemoveAt(0);
                        }
                    }
                }
                catch (Exception)
                {

                }
            }
            );
        }

        /// <summary>
        /// Clears the queue and abandons the current HTTP exchange before a new one starts. Any
        /// reply that later completes for the old request object is recognised as stale in
        /// handleResponse because it no longer equals webRequest.
        /// </summary>
        public void ResetRequest()
        {
            pkgs.Clear();
            try                 //.NET 的 Abort 在请求体发送中会抛出异常，手机上不会
            {
                webRequest.Abort();                 //终止当前的请求操作
            }
            catch (NullReferenceException) { }
            // A fresh HttpWebRequest is needed because a request object can only be sent once.
            // Method, user agent, accept and content type are set again on it.
            webRequest = (HttpWebRequest)HttpWebRequest.Create(new Uri(JosnUrL));                 //重新设置访问地址
            webRequest.Method = "POST";
            webRequest.UserAgent = NetWork.requestUA;
            webRequest.Accept = "*/*";
            // Compression is requested only without a debugger. handleResponse decompresses
            // according to the Content-Encoding header, so both cases reach the JSON parser as
            // plain text.
            if (!Debugger.IsAttached)
                webRequest.Headers["Accept-Encoding"] = "gzip,deflate";
            webRequest.ContentType = "application/x-www-form-urlencoded";
        }  
        /// <summary>
        /// 添加请求
        /// </summary>
        /// <param name="pkg"></param>
        void AddRequest(NetPackage pkg)
        {
            // Posted to the dispatcher because a DispatcherTimer belongs to the UI thread, while
            // AddRequest itself can run on whatever thread calls a request method.
            Deployment.Current.Dispatcher.BeginInvoke(delegate()
            {
                timer.Stop();
            }
           );

            // HaveResponse is true once the current request has been answered. If the queued head
            // then has exactly the same body, the new call is dropped without sending, and the id
            // the public method returns is never delivered to its callback.
            if (webRequest.HaveResponse)
            {
                if (pkgs.Count > 0 && pkgs[0].requestStr == pkg.requestStr)     //解决当网络较好时多点几次退出访问后面的请求而验证失败的问题
                    return;
            }
            // Reset happens before Add because ResetRequest clears pkgs. In the reverse order the
            // new package would be wiped out at once.
            ResetRequest();
            pkgs.Add(pkg);
   
            // The start is queued on the dispatcher after the stop posted above, so the dispatcher
            // runs stop and then start in that order.
            Deployment.Current.Dispatcher.BeginInvoke(delegate()
            {
                timer.Start();
            }
           );
            // The body string travels as the async state, so RequestProceed writes exactly the
            // text that was queued even if requestStr values change later.
            webRequest.BeginGetRequestStream(new AsyncCallback(RequestProceed), pkg.requestStr);
        }
        /// <summary>
        /// 服务器回调处理
        /// </summary>
        /// <param name="asyncResult"></param>
        void RequestProceed(IAsyncResult asyncResult)
        {
            // Runs on a thread-pool thread when the request stream is ready. It writes the whole
            // body, closes the stream so the upload completes, then starts waiting for the
            // response.
            string jsonToSend = (string)asyncResult.AsyncState;
            try
            {
                // StreamWriter uses UTF-8 by default, so non-ASCII characters in names, comments
                // or messages are sent as UTF-8 bytes in the form body.
                var requestStream = new StreamWriter(webRequest.EndGetRequestStream(asyncResult));
                requestStream.Write(jsonToSend);
                requestStream.Close();
                // The request object is passed as state so that handleResponse can end the
                // response on the object that actually sent it, and can compare it with the
                // current webRequest field.
                webRequest.BeginGetResponse(new AsyncCallback(handleResponse), webRequest);
            }
            catch (Exception)
            {
               
            }
        }
        /// <summary>
        /// 处理服务器的返回数据
        /// </summary>
        void handleResponse(IAsyncResult asyncResult)
        {
            // All reply handling runs on the UI dispatcher, which keeps access to pkgs, the timer
            // and MessageBox on one thread together with timer_Tick and the callbacks.
            Deployment.Current.Dispatcher.BeginInvoke(delegate()
            {
                timer.Stop();
                // Cleared before parsing, so that if deserialisation throws, the closing msg check
                // at the end sees null and shows nothing.
                responseData = null;
                isFailHandled = false;
                try
                {
                    // Taken from the async state rather than the webRequest field, because a newer
                    // AddRequest may already have replaced the field with a different request.
                    HttpWebRequest req = (HttpWebRequest)asyncResult.AsyncState;
                    HttpWebResponse resp = (HttpWebResponse)req.EndGetResponse(asyncResult);
                    Stream responseStream = resp.GetResponseStream();
                    // The body is wrapped in a SharpCompress decompressor that matches the
                    // Content-Encoding header, gzip first and then deflate. Any other encoding, or
                    // no header, is read as it is.
                    if (resp.Headers["Content-Encoding"] != null)
                    {
                        if (resp.Headers["Content-Encoding"].ToLower().Contains("gzip"))
                        {
                            responseStream = new SharpCompress.Compressors.Deflate.GZipStream(responseStream, SharpCompress.Compressors.CompressionMode.Decompress);
                        }
                        else if (resp.Headers["Content-Encoding"].ToLower().Contains("deflate"))
                        {
                            responseStream = new SharpCompress.Compressors.Deflate.DeflateStream(responseStream, SharpCompress.Compressors.CompressionMode.Decompress);                        
                        }
                    }
                    // Reads the whole stream one byte at a time until ReadByte returns -1. The
                    // buffer then holds the complete decompressed JSON before the response is
                    // closed.
                    List<byte> msBody = new List<byte>();
                    int nextByte;
                    while (true)
                    {
                        nextByte = responseStream.ReadByte();
                        if (-1 == nextByte)
                            break;
                        msBody.Add((byte)nextByte); 
                    }
                    resp.Close();
                    // One MemoryStream serves both the deserializer and the success callback,
                    // which receives the same raw JSON to parse into its own type.
                    MemoryStream ms = new MemoryStream(msBody.ToArray());

                    DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(JosnCallBackData));                 //使用一个Json解析的处理
                    responseData = (JosnCallBackData)serializer.ReadObject(ms);
                    // Rewound after ReadObject has consumed it, so ProgressCallBack reads the JSON
                    // from the first byte.
                    ms.Position = 0;

                    // A reply without an id keeps reqId at 0. A non-numeric id makes int.Parse
                    // throw, which sends control to the catch block below.
                    int reqId = 0;
                    if (responseData.id != null)
                        reqId = int.Parse(responseData.id);
                    // rsp "1" means success: every queued package whose id matches gets
                    // ProgressCallBack and is then removed. Replies with an rsp other than "1" or
                    // "0" leave the queue untouched.
                    if (responseData.rsp == "1")
                    {                       
                        // pkgs.Count is read again on each pass because a callback may add to or
                        // clear the list while the loop runs.
                        for (int i = 0; i < pkgs.Count; i++)
                        {
                            if (reqId == pkgs[i].requestId)
                            {
                                if (pkgs[i].back != null)
                                    pkgs[i].back.ProgressCallBack(ms, reqId);
                                if (reqId == pkgs[i].requestId)    //这个检测的目的是回调函数中有的会重新设置了pkgs,需要重新确认下
                                    pkgs.RemoveAt(i);
                            }
                        }
                    }else if(responseData.rsp == "0")
                    {
                        // For failures, a non-zero id selects the matching package. An id of 0
                        // (missing) is blamed on the head of the queue, as in the else branch.
                        isFailHandled = false;
                        if (reqId != 0)
                        {
                            for (int i = 0; i < pkgs.Count; i++)
                            {
                                if (reqId == pkgs[i].requestId)
                                {
                                    if (pkgs[i].back != null)
                                        isFailHandled = pkgs[i].back.ProgressCallBackFail(responseData, reqId);
                                    pkgs.RemoveAt(i);
                                }
                            }
                        }
                        else
                        {
                            // With no id in the failure reply, the first queued package receives
                            // the failure and is removed. An empty queue throws here, and the
                            // exception handler below deals with it.
                            if (pkgs[0].back != null)
                                isFailHandled = pkgs[0].back.ProgressCallBackFail(responseData, reqId);
                            pkgs.RemoveAt(0);
                        }
                    }
                }
                catch (Exception ex)
                {   
                    // If the network is down, the user sees the no-network tip and the head
                    // callback gets the noNetError code. Otherwise, if this reply came from the
                    // current request object, it is treated as a timeout via timer_Tick.
                    // Exceptions from stale, aborted requests are ignored.
                    if (!NetworkInterface.GetIsNetworkAvailable())
                    {
                        MessageBox.Show(AppResource.NoNetworkTips);
                        try
                        {
                            if (pkgs[0].back != null)
                                isFailHandled = pkgs[0].back.ProgressCallBackFail(null, ConstData.noNetError);
                        }
                        catch
                        { }
                        
                    }   
                    else if (asyncResult.AsyncState == webRequest)
                        timer_Tick(null, null);
                    // The stack trace of a JSON deserialisation failure is shown only while a
                    // debugger is attached.
                    if (ex is SerializationException && Debugger.IsAttached)
                    {
                        MessageBox.Show(ex.StackTrace);
                    }
                }            
                // The server's msg is shown on success as well as on failure, unless a failure
                // callback returned true. After an exception responseData may still be set, if
                // parsing succeeded before a later step threw.
                if (responseData !=null&&responseData.msg != null)
                {
                    if(!isFailHandled)
                        MessageBox.Show(responseData.msg);
                }
            }
            );
        }

        /// <summary>
        /// Shared by every instance and by every request method, and incremented before use, so the
        /// first request sent carries id 101. It is never reset, so each request in a run gets a
        /// new id.
        /// </summary>
        static int requestId = 100;

        /// <summary>
        /// Builds the security_login body from username and password. With requestId 101 it begins
        /// json={"id":"101","cmd":"security_login", followed by the header fragment and the data
        /// object. The returned id is the one the callback later receives.
        /// </summary>
        public int Login(string username, string password, INetCallBack back)
        {
            requestId++;
            string requestStr = "json={\"id\":\"" + requestId.ToString() + "\",\"cmd\":\"security_login\",";
            requestStr += requestHead;
            // The strings are concatenated into the quoted JSON values exactly as given. picsize
            // is fixed at "64" and encrypt at "1".
            requestStr += "\"data\":{\"password\":\"" + password + "\",\"picsize\":\"64\",\"username\":\"" + username;
            requestStr += "\",\"encrypt\":\"1\"";
         
            // The push channel URI from app.tudingpush is sent as wptoken only when it is
            // non-empty, so a login without a push channel simply leaves the key out.
            string channelUrl = app.tudingpush.GetHttpChannelUri();
            if (!string.IsNullOrEmpty(channelUrl))
                requestStr += ",\"wptoken\":\"" + channelUrl + "\"";
            
            // is_need_get is sent as a JSON array of five ones, and the two braces close data and
            // then the outer object.
            requestStr += ",\"is_need_get\":[1,1,1,1,1]}}";


            NetPackage pkg = new NetPackage();
            pkg.requestId = requestId;
            pkg.requestStr = requestStr;
            pkg.back = back;
            AddRequest(pkg);
            return requestId;
        }

        /// <summary>
        /// Chooses between two login commands by provider name. The eight listed ntype values use
        /// security_authlogin, and any other value, including null, uses security_thirdlogin.
        /// </summary>
        public int ThirdLogin(string username, string password, string ntype, INetCallBack back)
        {
            requestId++;
            string requestStr = "json={\"id\":\"" + requestId.ToString();
            if (ntype == "qq2" || ntype == "qqzone" || ntype == "facebook" || ntype == "twitter"
                || ntype == "sina2" || ntype == "douban" || ntype == "kaixin2" || ntype == "renren2")
                requestStr += "\",\"cmd\":\"security_authlogin\",";
            else
                requestStr += "\",\"cmd\":\"security_thirdlogin\",";
            requestStr += requestHead;

            // Unlike Login, is_need_get is sent here as the quoted string "[1,1,1,1,1]" rather
            // than as an array.
            requestStr += "\"data\":{\"username\":\"" + username + "\",\"password\":\"" + password + "\",\"ntype\":\"" + ntype+ "\",\"is_need_get\":\"" + "[1,1,1,1,1]";
            requestStr += "\",\"encrypt\":\"1\"";


            // The push channel URI is appended the same way as in Login, only when non-empty,
            // before both objects are closed.
            string channelUrl = app.tudingpush.GetHttpChannelUri();
            if (!string.IsNullOrEmpty(channelUrl))
                requestStr += ",\"wptoken\":\"" + channelUrl + "\"";


            requestStr += "}}";
    

            NetPackage pkg = new NetPackage();
            pkg.requestId = requestId;
            pkg.requestStr = requestStr;
            pkg.back = back;
            AddRequest(pkg);
            return requestId;
        }

        /// <summary>
        /// 注册
        /// </summary>
        /// <param name="strNiCheng">用户昵称</param>
        /// <param name="strEmail">Email</param>
        /// <param name="strPassword">登陆密码</param>
        /// <param name="back">回调</param>
        public int Register(string strNiCheng, string strEmail, string strPassword, INetCallBack back)
        {
            // Registration by email. regtype is fixed to "email", the nickname goes into dispname,
            // and no sid is sent because the user is not logged in yet.
            requestId++;
            string requestStr = "json={\"id\":\"" + requestId.ToString() + "\",\"cmd\":\"security_register\",";
            requestStr += requestHead;

            requestStr += "\"data\":{\"email\":\"" + strEmail + "\",\"pwd\":\"" + strPassword + "\",\"dispname\":\"" + strNiCheng + "\",\"regtype\":\"email\"}";
            requestStr += "}";
        
            NetPackage pkg = new NetPackage();
            pkg.requestId = requestId;
            pkg.requestStr = requestStr;
            pkg.back = back;
            AddRequest(pkg);
            return requestId;
        }

        /// <summary>
        /// 密码找回
        /// </summary>
        /// <param name="strEmail"></param>
        /// <param name="back"></param>
        public int GetPassword(string strEmail, INetCallBack back)
        {
            // Sends only the email inside data and no session id, so it can be used before login.
            requestId++;
            string requestStr = "json={\"id\":\"" + requestId.ToString() + "\",\"cmd\":\"email_remind\",";
            requestStr += requestHead;

            requestStr += "\"data\":{\"email\":\"" + strEmail + "\"}";
            requestStr += "}";

            NetPackage pkg = new NetPackage();
            pkg.requestId = requestId;
            pkg.requestStr = requestStr;
            pkg.back = back;
            AddRequest(pkg);
            return requestId;
        }

        /// <summary>
        /// 获取收件箱、发件箱列表
        /// </summary>
        public int GetMessageList(string message_type, string folder_type, int num, int offset, string since_id, INetCallBack back)
        {
            // Requires a logged-in session, since sid and USER_ID come from app.login.data.
            // Numbers are sent as quoted strings, for example num 20 and offset 0 become
            // "num":"20" and "offset":"0". since_id is passed through as given.
            requestId++;
            NetPackage pkg = new NetPackage();
            pkg.requestId = requestId;
            pkg.requestStr = "json={\"id\":\"" + requestId.ToString() + "\",\"cmd\":\"message_list\",";
            pkg.requestStr += requestHead;
            pkg.requestStr += "\"sid\":\"" + app.login.data.sid + "\"";
            pkg.requestStr += ",\"data\":{\"uid\":\"" + app.login.data.USER_ID + "\"";
            pkg.requestStr += ",\"message_type\":\"";
            pkg.requestStr += message_type;
            pkg.requestStr += "\"";
            pkg.requestStr += ",\"folder_type\":\"";
            pkg.requestStr += folder_type + "\"";
            pkg.requestStr += ",\"offset\":\"" + offset.ToString() + "\"";
            pkg.requestStr += ",\"num\":\"" + num.ToString() + "\"";
            pkg.requestStr += ",\"since_id\":\"" + since_id + "\"";
            pkg.requestStr += "}}";

            pkg.back = back;
            AddRequest(pkg);
            return requestId;
        }

        /// <summary>
        /// 获取专门的留言用户列表
        /// </summary>
        public int GetMessageContacts(int num, int offset, INetCallBack back)
        {
            // Fetches the contact list for messages. This command names the current user's key
            // userid rather than uid.
            requestId++;
            NetPackage pkg = new NetPackage();
            pkg.requestId = requestId;
            pkg.requestStr = "json={\"id\":\"" + requestId.ToString() + "\",\"cmd\":\"message_contacts\",";
            pkg.requestStr += requestHead;
            pkg.requestStr += "\"sid\":\"" + app.login.data.sid + "\"";
            pkg.requestStr += ",\"data\":{\"userid\":\"" + app.login.data.USER_ID + "\"";
            pkg.requestStr += ",\"offset\":\"" + offset.ToString() + "\"";
            pkg.requestStr += ",\"num\":\"" + num.ToString() + "\"";
            pkg.requestStr += "}}";
            pkg.back = back;
            AddRequest(pkg);
            return requestId;
        }

        /// <summary>
        /// 获取与某人的留言对话
        /// </summary>
        public int GetMessageConversation(string personId, int num, int offset, INetCallBack back)
        {
            // The current user goes in as selfid and the other party as userid, with paging
            // through offset and num.
            requestId++;
            NetPackage pkg = new NetPackage();
            pkg.requestId = requestId;
            pkg.requestStr = "json={\"id\":\"" + requestId.ToString() + "\",\"cmd\":\"message_conversation\",";
            pkg.requestStr += requestHead;
            pkg.requestStr += "\"sid\":\"" + app.login.data.sid + "\"";
            pkg.requestStr += ",\"data\":{\"selfid\":\"" + app.login.data.USER_ID + "\"";
            pkg.requestStr += ",\"userid\":\"" + personId + "\"";
            pkg.requestStr += ",\"offset\":\"" + offset.ToString() + "\"";
            pkg.requestStr += ",\"num\":\"" + num.ToString() + "\"";
            pkg.requestStr += "}}";

            pkg.back = back;
            AddRequest(pkg);
            return requestId;
        }

        /// <summary>
        /// 获取某一推送的详细信息
        /// </summary>
        public int GetPlaceDetail(string pictureId, int num, int offset, INetCallBack back)
        {
            // Requests place details with comment paging. picsize is fixed to "PHONE", and uid
            // ties the request to the logged-in user.
            requestId++;
            NetPackage pkg = new NetPackage();
            pkg.requestId = requestId;
            pkg.requestStr = "json={\"id\":\"" + requestId.ToString() + "\",\"cmd\":\"place_detail\",";
            pkg.requestStr += requestHead;
            pkg.requestStr += "\"sid\":\"" + app.login.data.sid + "\"";
            pkg.requestStr += ",\"data\":{\"uid\":\"" + app.login.data.USER_ID + "\"";
            pkg.requestStr += ",\"id\":\"" + pictureId + "\"";
            pkg.requestStr += ",\"num\":\"" + num.ToString() + "\"";
            pkg.requestStr += ",\"offset\":\"" + offset.ToString() + "\"";
            pkg.requestStr += ",\"picsize\":\"PHONE\"";
            pkg.requestStr += "}}";
            pkg.back = back;
            AddRequest(pkg);
            return requestId;
        }

        /// <summary>
        /// Same place_detail command as GetPlaceDetail but with no sid and no uid, so it can run
        /// before login. Both methods share the same reply handling.
        /// </summary>
        public int GetPlaceDetailUnlogin(string pictureId, int num, int offset, INetCallBack back)
        {
            requestId++;
            NetPackage pkg = new NetPackage();
            pkg.requestId = requestId;
            pkg.requestStr = "json={\"id\":\"" + requestId.ToString() + "\",\"cmd\":\"place_detail\",";
            pkg.requestStr += requestHead;
            pkg.requestStr += "\"data\":{\"id\":\"" + pictureId + "\"";
            pkg.requestStr += ",\"num\":\"" + num.ToString() + "\"";
            pkg.requestStr += ",\"offset\":\"" + offset.ToString() + "\"";
            pkg.requestStr += ",\"picsize\":\"PHONE\"";
            pkg.requestStr += "}}";
            pkg.back = back;
            AddRequest(pkg);
            return requestId;
        }
       
        /// <summary>
        /// 回复评论
        /// </summary>
        public int ReplyCommentRequest(string pictureId, string comment,string old_comment,string reply_uid,string is_comment,string is_remind, int num, int offset, INetCallBack back)
        {
            // comment and old_comment are both passed through ConstData.StringTrimSpecial before
            // they are placed in the body. The remaining string flags, such as is_comment and
            // is_remind, are copied into the body unchanged.
            requestId++;
            NetPackage pkg = new NetPackage();
            pkg.requestId = requestId;
            comment = ConstData.StringTrimSpecial(comment);
            old_comment = ConstData.StringTrimSpecial(old_comment);
            pkg.requestStr = "json={\"id\":\"" + requestId.ToString() + "\",\"cmd\":\"place_replycomment\",";
            pkg.requestStr += requestHead;
            pkg.requestStr += "\"sid\":\"" + app.login.data.sid + "\"";
            pkg.requestStr += ",\"data\":{\"uid\":\"" + app.login.data.USER_ID + "\"";
            pkg.requestStr += ",\"id\":\"" + pictureId + "\"";
            pkg.requestStr += ",\"comment\":\"" + comment + "\"";
            pkg.requestStr += ",\"old_comment\":\"" + old_comment + "\"";
            pkg.requestStr += ",\"reply_uid\":\"" + reply_uid + "\"";
            pkg.requestStr += ",\"is_comment\":\"" + is_comment + "\"";
            pkg.requestStr += ",\"is_remind\":\"" + is_remind + "\"";
            pkg.requestStr += ",\"num\":\"" + num.ToString() + "\"";
            pkg.requestStr += ",\"offset\":\"" + offset.ToString() + "\"";
            pkg.requestStr += "}}";
            pkg.back = back;
            AddRequest(pkg);
            return requestId;
        }

        /// <summary>
        /// 增加评论
        /// </summary>
        public int AddCommentRequest(string pictureId, string comment, int num, int offset, INetCallBack back)
        {
            // Only the comment text goes through StringTrimSpecial. num and offset ask the server
            // for a page of comments together with the add.
            requestId++;
            NetPackage pkg = new NetPackage();
            pkg.requestId = requestId;
            comment = ConstData.StringTrimSpecial(comment);
            pkg.requestStr = "json={\"id\":\"" + requestId.ToString() + "\",\"cmd\":\"place_addcomment\",";
            pkg.requestStr += requestHead;
            pkg.requestStr += "\"sid\":\"" + app.login.data.sid + "\"";
            pkg.requestStr += ",\"data\":{\"uid\":\"" + app.login.data.USER_ID + "\"";
            pkg.requestStr += ",\"id\":\"" + pictureId + "\"";
            pkg.requestStr += ",\"comment\":\"" + comment + "\"";
            pkg.requestStr += ",\"num\":\"" + num.ToString() + "\"";
            pkg.requestStr += ",\"offset\":\"" + offset.ToString() + "\"";
            pkg.requestStr += "}}";

            pkg.back = back;
            AddRequest(pkg);
            return requestId;
        }

        /// <summary>
        /// 增加“赞”操作
        /// </summary>
        public int AddPraiseRequest(string pictureId, INetCallBack back)
        {
            // canreduce is always "1". The key names here are userid and placeid, not uid and id
            // as in the other place commands.
            requestId++;
            NetPackage pkg = new NetPackage();
            pkg.requestId = requestId;
            pkg.requestStr = "json={\"id\":\"" + requestId.ToString() + "\",\"cmd\":\"place_addgood\",";
            pkg.requestStr += requestHead;
            pkg.requestStr += "\"sid\":\"" + app.login.data.sid + "\"";
            pkg.requestStr += ",\"data\":{\"userid\":\"" + app.login.data.USER_ID + "\"";
            pkg.requestStr += ",\"placeid\":\"" + pictureId + "\"";
            pkg.requestStr += ",\"canreduce\":\"1\"";
            pkg.requestStr += "}}";

            pkg.back = back;
            AddRequest(pkg);
            return requestId;
        }

        /// <summary>
        /// 回复留言
        /// </summary>
        public int MessageWriteRequest(string subject, string reply_uid, INetCallBack back)
        {
            // The cleaned text is sent as body while subject is sent empty. The single recipient
            // is wrapped as a one-element JSON array in list.
            requestId++;
            NetPackage pkg = new NetPackage();
            pkg.requestId = requestId;
            subject = ConstData.StringTrimSpecial(subject);
            pkg.requestStr = "json={\"id\":\"" + requestId.ToString() + "\",\"cmd\":\"message_write\",";
            pkg.requestStr += requestHead;
            pkg.requestStr += "\"sid\":\"" + app.login.data.sid + "\"";
            pkg.requestStr += ",\"data\":{\"userid\":\"" + app.login.data.USER_ID + "\"";
            pkg.requestStr += ",\"subject\":\"\"";
            pkg.requestStr += ",\"body\":\"" + subject + "\"";
            pkg.requestStr += ",\"list\":[\"" + reply_uid + "\"]";
            pkg.requestStr += "}}";

            pkg.back = back;
            AddRequest(pkg);
            return requestId;
        }

        /// <summary>
        /// 删除留言
        /// </summary>
        public int MessageDeleteRequest(string message_uid, INetCallBack back)
        {
            // Deletes one message. Its id is wrapped in a one-element list array in the same way
            // as the recipient in MessageWriteRequest.
            requestId++;
            NetPackage pkg = new NetPackage();
            pkg.requestId = requestId;
            pkg.requestStr = "json={\"id\":\"" + requestId.ToString() + "\",\"cmd\":\"message_delete\",";
            pkg.requestStr += requestHead;
            pkg.requestStr += "\"sid\":\"" + app.login.data.sid + "\"";
            pkg.requestStr += ",\"data\":{\"userid\":\"" + app.login.data.USER_ID + "\"";
            pkg.requestStr += ",\"list\":[\"" + message_uid + "\"]";
            pkg.requestStr += "}}";

            pkg.back = back;
            AddRequest(pkg);

            return requestId;
        }

        public int ContactDeleteRequest(string userid, INetCallBack back)
        {
            // Uses message_deleteall to remove the whole conversation with userid, keyed by selfid
            // for the current user.
            requestId++;
            NetPackage pkg = new NetPackage();
            pkg.requestId = requestId;
            pkg.requestStr = "json={\"id\":\"" + requestId.ToString() + "\",\"cmd\":\"message_deleteall\",";
            pkg.requestStr += requestHead;
            pkg.requestStr += "\"sid\":\"" + app.login.data.sid + "\"";
            pkg.requestStr += ",\"data\":{\"selfid\":\"" + app.login.data.USER_ID + "\"";
            pkg.requestStr += ",\"userid\":\"" + userid + "\"";
            pkg.requestStr += "}}";

            pkg.back = back;
            AddRequest(pkg);
            return requestId;
        }
        /// <summary>
        /// 获取个人主页信息
        /// </summary>
        /// <param name="personId">当前用户的Id</param>
        /// <param name="back"></param>
        /// <returns></returns>
        public int GetPersonDetail(string personId, string type, string lon, string lat, INetCallBack back)
        {
            // The target user is sent as id, with the caller's lat and lon as strings, and
            // place_num is fixed at 3.
            requestId++;
            NetPackage pkg = new NetPackage();
            pkg.requestId = requestId;
            pkg.requestStr = "json={\"id\":\"" + requestId.ToString() + "\",\"cmd\":\"wp_detail\",";
            pkg.requestStr += requestHead;
            pkg.requestStr += "\"sid\":\"" + app.login.data.sid + "\"";
            pkg.requestStr += ",\"data\":{\"selfid\":\"" + app.login.data.USER_ID +"\"";
            pkg.requestStr += ",\"id\":\"" + personId + "\"";
            pkg.requestStr += ",\"lat\":\"" + lat + "\"";
            pkg.requestStr += ",\"lon\":\"" + lon + "\"";
            pkg.requestStr += ",\"place_num\":\"3\"";
            pkg.requestStr += "}}";
            pkg.back = back;

            AddRequest(pkg);
            return requestId;
        }

        /// <summary>
        /// 根据用户名获取个人主页信
        /// </summary>
        /// <param name="username">当前用户的Id</param>
        /// <param name="back"></param>
        /// <returns></returns>
        public int GetPersonDetailByUsername(string username, string type, string lon, string lat, INetCallBack back)
        {
            // Same wp_detail command as GetPersonDetail but identifies the person by display_name
            // instead of id. Everything else in the body is identical.
            requestId++;
            NetPackage pkg = new NetPackage();
            pkg.requestId = requestId;
            pkg.requestStr = "json={\"id\":\"" + requestId.ToString() + "\",\"cmd\":\"wp_detail\",";
            pkg.requestStr += requestHead;
            pkg.requestStr += "\"sid\":\"" + app.login.data.sid + "\"";
            pkg.requestStr += ",\"data\":{\"selfid\":\"" + app.login.data.USER_ID + "\"";
            pkg.requestStr += ",\"display_name\":\"" + username + "\"";
            pkg.requestStr += ",\"lat\":\"" + lat + "\"";
            pkg.requestStr += ",\"lon\":\"" + lon + "\"";
            pkg.requestStr += ",\"place_num\":\"3\"";
            pkg.requestStr += "}}";
            
            pkg.back = back;

            AddRequest(pkg);
            return requestId;
        }

        /// <summary>
        /// 获取事件列表
        /// </summary>
        /// <param name="date">从什么时候的事件desc排列，返回之前的事件(天的序数减去时间基点数)</param>
        /// <param name="type">应用范围(HOT,ALL,NEW,NEARBY)</param>
        /// <param name="lon">经度</param>
        /// <param name="lat">纬度</param>
        /// <param name="num">发布事件数</param> 
        /// <param name="offset">偏移值</param>
        /// <param name="back"></param>
        /// <returns></returns>
        public int GetEventList(string from_date, string type, string lon, string lat, int num, int offset, INetCallBack back)
        {
            // Builds event_list with the listed filters. The mode key is "1" when
            // app.login.data.isBigImage is true and "0" otherwise, so the user's image-size
            // setting changes the reply format.
            requestId++;
            NetPackage pkg = new NetPackage();
            pkg.requestId = requestId;
            pkg.requestStr = "json={\"id\":\"" + requestId.ToString() + "\",\"cmd\":\"event_list\",";
            pkg.requestStr += requestHead;
            pkg.requestStr += "\"sid\":\"" + app.login.data.sid + "\"";
            pkg.requestStr += ",\"data\":{\"uid\":\"" + app.login.data.USER_ID + "\"";
            pkg.requestStr += ",\"type\":\"" + type + "\"";
            pkg.requestStr += ",\"lat\":\"" + lat + "\"";
            pkg.requestStr += ",\"lon\":\"" + lon + "\"";
            pkg.requestStr += ",\"from_date\":\"" + from_date + "\"";
            pkg.requestStr += ",\"offset\":\"" + offset.ToString() + "\"";
            pkg.requestStr += ",\"num\":\"" + num.ToString() + "\"";
            if (app.login.data.isBigImage)
                pkg.requestStr += ",\"mode\":\"1\"";
            else
                pkg.requestStr += ",\"mode\":\"0\"";
            pkg.requestStr += "}}";
   
            pkg.back = back;

            AddRequest(pkg);
            return requestId;
        }

        /// <summary>
        /// 个人主页获取会员等级
        /// </summary>
        /// <param name="uid">要查找的用户Id</param>
        public int GetBadgeList(string uid, INetCallBack back)
        {
            // Requests the badge list of uid on behalf of the logged-in selfid.
            requestId++;
            NetPackage pkg = new NetPackage();
            pkg.requestId = requestId;
            pkg.requestStr = "json={\"id\":\"" + requestId.ToString() + "\",\"cmd\":\"badge_list\",";
            pkg.requestStr += requestHead;
            pkg.requestStr += "\"sid\":\"" + app.login.data.sid + "\"";
            pkg.requestStr += ",\"data\":{\"selfid\":\"" + app.login.data.USER_ID + "\"";
            pkg.requestStr += ",\"uid\":\"" + uid + "\"";
            pkg.requestStr += "}}";

            pkg.back = back;
            AddRequest(pkg);
            return requestId;
        }

        /// <summary>
        /// 个人主页，访客列表
        /// </summary>
        /// <param name="uid">要获取访客列表用户的uid</param>
        /// <param name="num"></param>
        /// <param name="offset"></param>
        /// <param name="back"></param>
        /// <returns></returns>
        public int GetVisitorList(string uid, int num, int offset, INetCallBack back)
        {
            // num and offset are appended through implicit int-to-string conversion, which gives
            // the same digits as ToString, for example 10 becomes "10".
            requestId++;
            NetPackage pkg = new NetPackage();
            pkg.requestId = requestId;
            pkg.requestStr = "json={\"id\":\"" + requestId.ToString() + "\",\"cmd\":\"people_visitorlist\",";
            pkg.requestStr += requestHead;
            pkg.requestStr += "\"sid\":\"" + app.login.data.sid + "\"";
            pkg.requestStr += ",\"data\":{\"selfid\":\"" + app.login.data.USER_ID + "\"";
            pkg.requestStr += ",\"id\":\"" + uid + "\"";
            pkg.requestStr += ",\"num\":\"" + num + "\"" + ",\"offset\":\"" + offset + "\"";
            pkg.requestStr += "}}";

            pkg.back = back;
            AddRequest(pkg);
            return requestId;
        }

        /// <summary>
        /// 获取热门Place列表
        /// </summary>
        public int GetPlaceHotList(int num, int offset, INetCallBack back)
        {
            // Logged-in version of place_hot. The current user is sent as selfid next to the
            // paging values.
            requestId++;
            NetPackage pkg = new NetPackage();
            pkg.requestId = requestId;
            pkg.requestStr = "json={\"id\":\"" + requestId.ToString() + "\",\"cmd\":\"place_hot\",";
            pkg.requestStr += requestHead;
            pkg.requestStr += "\"sid\":\"" + app.login.data.sid + "\"";
            pkg.requestStr += ",\"data\":{\"selfid\":\"" + app.login.data.USER_ID + "\"";
          
            pkg.requestStr += ",\"num\":\"" + num + "\"" + ",\"offset\":\"" + offset + "\"";
            pkg.requestStr += "}}";

            pkg.back = back;
            AddRequest(pkg);
            return requestId;
        }

        /// <summary>
        /// Sends place_hot with paging only, with no sid or user id, so it works before login.
        /// </summary>
        public int GetPlaceHotListUnlogin(int num, int offset, INetCallBack back)
        {
            requestId++;
            NetPackage pkg = new NetPackage();
            pkg.requestId = requestId;
            pkg.requestStr = "json={\"id\":\"" + requestId.ToString() + "\",\"cmd\":\"place_hot\",";
            pkg.requestStr += requestHead;
            pkg.requestStr += "\"data\":{\"num\":\"" + num + "\"" + ",\"offset\":\"" + offset + "\"";
            pkg.requestStr += "}}";

            pkg.back = back;
            AddRequest(pkg);
            return requestId;
        }

        /// <summary>
        /// 获取可用的Place列表
        /// </summary>
        public int GetPlaceList(string personId, int num, int offset, INetCallBack back)
        {
            // Lists the places of personId, sent as uid, which may be any user, while the session
            // comes from the logged-in user.
            requestId++;
            NetPackage pkg = new NetPackage();
            pkg.requestId = requestId;
            pkg.requestStr = "json={\"id\":\"" + requestId.ToString() + "\",\"cmd\":\"people_placelist\",";
            pkg.requestStr += requestHead;
            pkg.requestStr += "\"sid\":\"" + app.login.data.sid + "\"";
            pkg.requestStr += ",\"data\":{\"uid\":\"" + personId + "\"";
            pkg.requestStr += ",\"num\":\"" + num + "\"" + ",\"offset\":\"" + offset + "\"";
            pkg.requestStr += "}}";

            pkg.back = back;
            AddRequest(pkg);
            return requestId;
        }

        /// <summary>
        /// 获取一周推荐列表
        /// </summary>
        public int GetAllQuickWrite(INetCallBack back)
        {
            // Sends only the session id with no data object, so the closing brace ends the outer
            // object directly after sid.
            requestId++;
            NetPackage pkg = new NetPackage();
            pkg.requestId = requestId;
            pkg.requestStr = "json={\"id\":\"" + requestId.ToString() + "\",\"cmd\":\"people_allquickwrite\",";
            pkg.requestStr += requestHead;
            pkg.requestStr += "\"sid\":\"" + app.login.data.sid + "\"";
            pkg.requestStr += "}";

            pkg.back = back;
            AddRequest(pkg);
            return requestId;
        }

        /// <summary>
        /// 注销连接
        /// </summary>
        /// <param name="en"></param>   //sina,qq,renren,kaixin,douban,twitter
        /// <param name="back"></param>
        /// <returns></returns>
        public int CannelConnectsns(string en, INetCallBack back)
        {
            // Unlinks the account named by en using the same command as SetConnectsns. The inner
            // cmd "disconnect" and empty username and password tell the two operations apart.
            requestId++;
            NetPackage pkg = new NetPackage();
            pkg.requestId = requestId;
            pkg.requestStr = "json={\"id\":\"" + requestId.ToString() + "\",\"cmd\":\"people_setconnectsns\",";
            pkg.requestStr += requestHead;
            pkg.requestStr += "\"sid\":\"" + app.login.data.sid + "\"";
            pkg.requestStr += ",\"data\":{\"uid\":\"" + app.login.data.USER_ID + "\"";
            pkg.requestStr += ",\"en\":\"" + en + "\"";
            pkg.requestStr += ",\"cmd\":\"disconnect\"";
            pkg.requestStr += ",\"username\":\"\"";
            pkg.requestStr += ",\"password\":\"\"";
            pkg.requestStr += "}}";

            pkg.back = back;
            AddRequest(pkg);
            return requestId;
        }

        /// <summary>
        /// 绑定连接
        /// </summary>
        /// <param name="en"></param>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <param name="back"></param>
        /// <returns></returns>
        public int SetConnectsns(string en,string username, string password, INetCallBack back)
        {
            // Links an account. The inner cmd is "connect" and the caller's credentials are copied
            // into the body unchanged.
            requestId++;
            NetPackage pkg = new NetPackage();
            pkg.requestId = requestId;
            pkg.requestStr = "json={\"id\":\"" + requestId.ToString() + "\",\"cmd\":\"people_setconnectsns\",";
            pkg.requestStr += requestHead;
            pkg.requestStr += "\"sid\":\"" + app.login.data.sid + "\"";
            pkg.requestStr += ",\"data\":{\"uid\":\"" + app.login.data.USER_ID + "\"";
            pkg.requestStr += ",\"en\":\"" + en + "\"";
            pkg.requestStr += ",\"username\":\"" + username + "\"";
            pkg.requestStr += ",\"cmd\":\"connect\"";
            pkg.requestStr += ",\"password\":\"" + password + "\"";
            pkg.requestStr += "}}";

            pkg.back = back;
            AddRequest(pkg);
            return requestId;
        }

        /// <summary>
        /// connectList is inserted without quotes, so the caller has to pass ready-made JSON such
        /// as an array. All other values are quoted strings.
        /// </summary>
        public int AddForward(string pictrueId, string connectList, string comment, string lat, string lon, string fromgypsii, string is_comment, int num, int offset, INetCallBack back)
        {
            requestId++;
            NetPackage pkg = new NetPackage();
            pkg.requestId = requestId;
            pkg.requestStr = "json={\"id\":\"" + requestId.ToString() + "\",\"cmd\":\"event_addforward\",";
            pkg.requestStr += requestHead;
            pkg.requestStr += "\"sid\":\"" + app.login.data.sid + "\"";
            pkg.requestStr += ",\"data\":{\"uid\":\"" + app.login.data.USER_ID + "\"";
            pkg.requestStr += ",\"placeid\":\"" + pictrueId + "\"";
            pkg.requestStr += ",\"connect_list\":" + connectList;
            pkg.requestStr += ",\"comment\":\"" + comment + "\"";
            pkg.requestStr += ",\"lat\":\"" + lat + "\"";
            pkg.requestStr += ",\"lon\":\"" + lon + "\"";
            pkg.requestStr += ",\"fromgypsii\":\"" + fromgypsii + "\"";
            pkg.requestStr += ",\"is_comment\":\"" + is_comment + "\"";
            pkg.requestStr += ",\"num\":\"" + num.ToString() + "\"";
            pkg.requestStr += ",\"offset\":\"" + offset.ToString() + "\"";
            pkg.requestStr += "}}";

            pkg.back = back;
            AddRequest(pkg);
            return requestId;
        }

        /// <summary>
        /// 新鲜事
        /// </summary>
        public int GetStarNewset(int num, int offset, INetCallBack back)
        {
            // Paged star_news request keyed by selfid. GetStarPopular and GetStarLive build the
            // same body apart from the command name.
            requestId++;
            NetPackage pkg = new NetPackage();
            pkg.requestId = requestId;
            pkg.requestStr = "json={\"id\":\"" + requestId.ToString() + "\",\"cmd\":\"star_news\",";
            pkg.requestStr += requestHead;
            pkg.requestStr += "\"sid\":\"" + app.login.data.sid + "\"";
            pkg.requestStr += ",\"data\":{\"selfid\":\"" + app.login.data.USER_ID + "\"";
            pkg.requestStr += ",\"num\":\"" + num.ToString() + "\"" + ",\"offset\":\"" + offset.ToString() + "\"";
            pkg.requestStr += "}}";

            pkg.back = back;
            AddRequest(pkg);
            return requestId;
        }

        /// <summary>
        /// 人气之星
        /// </summary>
        public int GetStarPopular(int num, int offset, INetCallBack back)
        {
            // Same body as GetStarNewset with the star_popular command.
            requestId++;
            NetPackage pkg = new NetPackage();
            pkg.requestId = requestId;
            pkg.requestStr = "json={\"id\":\"" + requestId.ToString() + "\",\"cmd\":\"star_popular\",";
            pkg.requestStr += requestHead;
            pkg.requestStr += "\"sid\":\"" + app.login.data.sid + "\"";
            pkg.requestStr += ",\"data\":{\"selfid\":\"" + app.login.data.USER_ID + "\"";
            pkg.requestStr += ",\"num\":\"" + num.ToString() + "\"" + ",\"offset\":\"" + offset.ToString() + "\"";
            pkg.requestStr += "}}";

            pkg.back = back;
            AddRequest(pkg);
            return requestId;
        }

        /// <summary>
        /// 名人现场
        /// </summary>
        public int GetStarLive(int num, int offset, INetCallBack back)
        {
            // Same body as GetStarNewset with the star_live command.
            requestId++;
            NetPackage pkg = new NetPackage();
            pkg.requestId = requestId;
            pkg.requestStr = "json={\"id\":\"" + requestId.ToString() + "\",\"cmd\":\"star_live\",";
            pkg.requestStr += requestHead;
            pkg.requestStr += "\"sid\":\"" + app.login.data.sid + "\"";
            pkg.requestStr += ",\"data\":{\"selfid\":\"" + app.login.data.USER_ID + "\"";
            pkg.requestStr += ",\"num\":\"" + num.ToString() + "\"" + ",\"offset\":\"" + offset.ToString() + "\"";
            pkg.requestStr += "}}";

            pkg.back = back;
            AddRequest(pkg);
            return requestId;
        }

        /// <summary>
        /// 增加关注的人
        /// </summary>
        /// <param name="fellowId"></param>
        /// <param name="back"></param>
        /// <returns></returns>
        public int AddFellow(string fellowId, INetCallBack back)
        {
            // The current user is sent as uid and the user to follow as followid. DelFollow
            // mirrors this with the delete command.
            requestId++;
            NetPackage pkg = new NetPackage();
            pkg.requestId = requestId;
            pkg.requestStr = "json={\"id\":\"" + requestId.ToString() + "\",\"cmd\":\"people_addfollow\",";
            pkg.requestStr += requestHead;
            pkg.requestStr += "\"sid\":\"" + app.login.data.sid + "\"";
            pkg.requestStr += ",\"data\":{\"uid\":\"" + app.login.data.USER_ID + "\"";
            pkg.requestStr += ",\"followid\":\"" + fellowId + "\"";
            pkg.requestStr += "}}";

            pkg.back = back;
            AddRequest(pkg);
            return requestId;
        }

        /// <summary>
        /// Reverses AddFellow with the same two keys under people_delfollow.
        /// </summary>
        public int DelFollow(string fellowId, INetCallBack back)
        {
            requestId++;
            NetPackage pkg = new NetPackage();
            pkg.requestId = requestId;
            pkg.requestStr = "json={\"id\":\"" + requestId.ToString() + "\",\"cmd\":\"people_delfollow\",";
            pkg.requestStr += requestHead;
            pkg.requestStr += "\"sid\":\"" + app.login.data.sid + "\"";
            pkg.requestStr += ",\"data\":{\"uid\":\"" + app.login.data.USER_ID + "\"";
            pkg.requestStr += ",\"followid\":\"" + fellowId + "\"";
            pkg.requestStr += "}}";

            pkg.back = back;
            AddRequest(pkg);
            return requestId;
        }

        /// <summary>
        /// 获取粉丝列表
        /// </summary>
        public int GetFansList(string personId, int num, int offset, INetCallBack back)
        {
            // Lists the fans of personId, sent as uid, ordered by the fixed sorttype "LATEST".
            requestId++;
            NetPackage pkg = new NetPackage();
            pkg.requestId = requestId;
            pkg.requestStr = "json={\"id\":\"" + requestId.ToString() + "\",\"cmd\":\"people_getfanslist\",";
            pkg.requestStr += requestHead;
            pkg.requestStr += "\"sid\":\"" + app.login.data.sid + "\"";
            pkg.requestStr += ",\"data\":{\"selfid\":\"" + app.login.data.USER_ID + "\"";
            pkg.requestStr += ",\"num\":\"" + num.ToString() + "\"" + ",\"offset\":\"" + offset.ToString() + "\"";
            pkg.requestStr += ",\"uid\":\"" + personId + "\"";
            pkg.requestStr += ",\"sorttype\":\"LATEST\"";
            pkg.requestStr += "}}";

            pkg.back = back;
            AddRequest(pkg);
            return requestId;
        }

        /// <summary>
        /// 获取关注的人列表
        /// </summary>
        public int GetFollowList(string personId, int num, int offset, INetCallBack back)
        {
            // Same shape as GetFansList but under people_getfollowlist.
            requestId++;
            NetPackage pkg = new NetPackage();
            pkg.requestId = requestId;
            pkg.requestStr = "json={\"id\":\"" + requestId.ToString() + "\",\"cmd\":\"people_getfollowlist\",";
            pkg.requestStr += requestHead;
            pkg.requestStr += "\"sid\":\"" + app.login.data.sid + "\"";
            pkg.requestStr += ",\"data\":{\"selfid\":\"" + app.login.data.USER_ID + "\"";
            pkg.requestStr += ",\"num\":\"" + num.ToString() + "\"" + ",\"offset\":\"" + offset.ToString() + "\"";
            pkg.requestStr += ",\"uid\":\"" + personId + "\"";
            pkg.requestStr += ",\"sorttype\":\"LATEST\"";
            pkg.requestStr += "}}";

            pkg.back = back;
            AddRequest(pkg);
            return requestId;
        }

        /// <summary>
        /// Requests a user's calendar from the caller's from value, sent as from_date, with no self
        /// id in data.
        /// </summary>
        public int GetPeopleCalendar(string userid, string from, INetCallBack back)
        {
            requestId++;
            NetPackage pkg = new NetPackage();
            pkg.requestId = requestId;
            pkg.requestStr = "json={\"id\":\"" + requestId.ToString() + "\",\"cmd\":\"people_calendar\",";
            pkg.requestStr += requestHead;
            pkg.requestStr += "\"sid\":\"" + app.login.data.sid + "\"";
            pkg.requestStr += ",\"data\":{\"userid\":\"" + userid + "\"";
            pkg.requestStr += ",\"from_date\":\"" + from + "\"";
            pkg.requestStr += "}}";

            pkg.back = back;
            AddRequest(pkg);
            return requestId;
        }

        /// <summary>
        /// Sends a wave from the logged-in selfid to userid.
        /// </summary>
        public int SendPeopleWave(string userid, INetCallBack back)
        {
            requestId++;
            NetPackage pkg = new NetPackage();
            pkg.requestId = requestId;
            pkg.requestStr = "json={\"id\":\"" + requestId.ToString() + "\",\"cmd\":\"people_wave\",";
            pkg.requestStr += requestHead;
            pkg.requestStr += "\"sid\":\"" + app.login.data.sid + "\"";
            pkg.requestStr += ",\"data\":{\"userid\":\"" + userid + "\"";
            pkg.requestStr += ",\"selfid\":\"" + app.login.data.USER_ID + "\"";
            pkg.requestStr += "}}";

            pkg.back = back;
            AddRequest(pkg);
            return requestId;
        }
        /// <summary>
        /// 拉黑或取消拉黑
        /// </summary>
        /// <param name="userid"></param>
        /// <param name="action">block、unblock</param>
        /// <param name="back"></param>
        /// <returns></returns>
        public int SendPeopleBlock(string userid, string action, INetCallBack back)
        {
            // Sends people_block with action, as the documented block or unblock. SetBlock below
            // builds the same command with the keys in a different order, which does not change
            // the JSON meaning.
            requestId++;
            NetPackage pkg = new NetPackage();
            pkg.requestId = requestId;
            pkg.requestStr = "json={\"id\":\"" + requestId.ToString() + "\",\"cmd\":\"people_block\",";
            pkg.requestStr += requestHead;
            pkg.requestStr += "\"sid\":\"" + app.login.data.sid + "\"";
            pkg.requestStr += ",\"data\":{\"userid\":\"" + userid + "\"";
            pkg.requestStr += ",\"selfid\":\"" + app.login.data.USER_ID + "\"";
            pkg.requestStr += ",\"action\":\"" + action + "\"";
            pkg.requestStr += "}}";

            pkg.back = back;
            AddRequest(pkg);
            return requestId;
        }

        public int GetPlaceComment(int num, int offset, string placeId, INetCallBack back)
        {
            // Fetches one page of comments for placeId, with picsize fixed to "PHONE".
            requestId++;
            NetPackage pkg = new NetPackage();
            pkg.requestId = requestId;
            pkg.requestStr = "json={\"id\":\"" + requestId.ToString() + "\",\"cmd\":\"place_getcomment\",";
            pkg.requestStr += requestHead;
            pkg.requestStr += "\"sid\":\"" + app.login.data.sid + "\"";
            pkg.requestStr += ",\"data\":{\"id\":\"" + placeId + "\"";
            pkg.requestStr += ",\"offset\":\"" + offset.ToString() + "\"";
            pkg.requestStr += ",\"num\":\"" + num.ToString() + "\"";
            pkg.requestStr += ",\"picsize\":\"PHONE\"";
            pkg.requestStr += "}}";

            pkg.back = back;
            AddRequest(pkg);
            return requestId;
        }

        public int SendFeedback(string text, INetCallBack back)
        {
            // The feedback text goes into backinfo exactly as given, together with the current
            // uid.
            requestId++;
            NetPackage pkg = new NetPackage();
            pkg.requestId = requestId;
            pkg.requestStr = "json={\"id\":\"" + requestId.ToString() + "\",\"cmd\":\"support_feedback\",";
            pkg.requestStr += requestHead;
            pkg.requestStr += "\"sid\":\"" + app.login.data.sid + "\"";
            pkg.requestStr += ",\"data\":{\"uid\":\"" + app.login.data.USER_ID + "\"";
            pkg.requestStr += ",\"backinfo\":\"" + text + "\"";
            pkg.requestStr += "}}";

            pkg.back = back;
            AddRequest(pkg);

            return requestId;
        }

        public int GetSettings(INetCallBack back)
        {
            // Reads the current user's settings. Only uid is sent in data.
            requestId++;
            string requestStr = "json={\"id\":\"" + requestId.ToString() + "\",\"cmd\":\"security_getsetting\",";
            requestStr += requestHead;
            requestStr += "\"sid\":\"" + app.login.data.sid + "\"";
            requestStr += ",\"data\":{\"uid\":\"" + app.login.data.USER_ID + "\"";
            requestStr += "}}";

            NetPackage pkg = new NetPackage();
            pkg.requestId = requestId;
            pkg.requestStr = requestStr;
            pkg.back = back;
            AddRequest(pkg);
            return requestId;
        }

        public int SaveUserSettings(string country, string province, string city,
                string displayname, string gender, string birthday, string relatioship, string phone, string about_me,
                INetCallBack back)
        {
            // Every profile field is sent as a quoted string, in the order listed. The relatioship
            // argument goes out under the key relationship and phone under phone_number.
            requestId++;
            string requestStr = "json={\"id\":\"" + requestId.ToString() + "\",\"cmd\":\"security_setting\",";
            requestStr += requestHead;
            requestStr += "\"sid\":\"" + app.login.data.sid + "\"";
            requestStr += ",\"data\":{\"country\":\"" + country + "\"";
            requestStr += ",\"province\":\"" + province + "\"";
            requestStr += ",\"displayname\":\"" + displayname + "\"";
            requestStr += ",\"uid\":\"" + app.login.data.USER_ID + "\"";
            requestStr += ",\"gender\":\"" + gender + "\"";
            requestStr += ",\"birthday\":\"" + birthday + "\"";
            requestStr += ",\"city\":\"" + city + "\"";
            requestStr += ",\"relationship\":\"" + relatioship + "\"";
            requestStr += ",\"phone_number\":\"" + phone + "\"";
            requestStr += ",\"about_me\":\"" + about_me + "\"";
            requestStr += "}}";

            NetPackage pkg = new NetPackage();
            pkg.requestId = requestId;
            pkg.requestStr = requestStr;
            pkg.back = back;
            AddRequest(pkg);
            return requestId;
        }

        public int SavePwdSettings(string password, INetCallBack back)
        {
            // Sends the new password as given, with no encrypt flag, unlike the login bodies.
            requestId++;
            string requestStr = "json={\"id\":\"" + requestId.ToString() + "\",\"cmd\":\"security_password\",";
            requestStr += requestHead;
            requestStr += "\"sid\":\"" + app.login.data.sid + "\"";
            requestStr += ",\"data\":{\"uid\":\"" + app.login.data.USER_ID + "\"";
            requestStr += ",\"password\":\"" + password + "\"";
            requestStr += "}}";

            NetPackage pkg = new NetPackage();
            pkg.requestId = requestId;
            pkg.requestStr = requestStr;
            pkg.back = back;
            AddRequest(pkg);
            return requestId;
        }
        public int SaveOtherSettings(string searchable, string locpermissions, string message1, string message2,
                INetCallBack back)
        {
            // permissions is always "PUBLIC". message1 and message2 map to the keys message_0 and
            // message_1.
            requestId++;
            string requestStr = "json={\"id\":\"" + requestId.ToString() + "\",\"cmd\":\"security_setpermissions\",";
            requestStr += requestHead;
            requestStr += "\"sid\":\"" + app.login.data.sid + "\"";
            requestStr += ",\"data\":{\"user_id\":\"" + app.login.data.USER_ID + "\"";
            requestStr += ",\"searchable\":\"" + searchable + "\"";
            requestStr += ",\"permissions\":\"" + "PUBLIC" + "\"";
            requestStr += ",\"locpermissions\":\"" + locpermissions + "\"";
            requestStr += ",\"message_0\":\"" + message1 + "\"";
            requestStr += ",\"message_1\":\"" + message2 + "\"";
            requestStr += "}}";

            NetPackage pkg = new NetPackage();
            pkg.requestId = requestId;
            pkg.requestStr = requestStr;
            pkg.back = back;
            AddRequest(pkg);
            return requestId;
        }

        public int SearchUser(string key, int num, int offset, bool fromgypsii, string distance, bool searchfriend, INetCallBack back)
        {
            // Only searchkey, num, offset and selfid come from the session and arguments. The
            // search flags, coordinates and distance go out as the fixed strings "true", "0", "0",
            // "true" and "1000".
            requestId++;
            string requestStr = "json={\"id\":\"" + requestId.ToString() + "\",\"cmd\":\"search_searchuser\",";
            requestStr += requestHead;
            requestStr += "\"sid\":\"" + app.login.data.sid + "\"";
            requestStr += ",\"data\":{\"searchkey\":\"" + key + "\"";
            requestStr += ",\"fromgypsii\":\"" + ("true") + "\"";
            requestStr += ",\"lat\":\"" + ("0") + "\"";
            requestStr += ",\"lon\":\"" + ("0") + "\"";
            requestStr += ",\"searchfriend\":\"" + ("true") + "\"";
            requestStr += ",\"num\":\"" + num + "\"";
            requestStr += ",\"offset\":\"" + offset + "\"";
            requestStr += ",\"selfid\":\"" + app.login.data.USER_ID + "\"";
            requestStr += ",\"distance\":\"" + ("1000") + "\"";
            requestStr += "}}";

            NetPackage pkg = new NetPackage();
            pkg.requestId = requestId;
            pkg.requestStr = requestStr;
            pkg.back = back;
            AddRequest(pkg);
            return requestId;
        }

        /// <summary>
        /// 删除单个评论
        /// </summary>
        public int DeleteCommentRequest(string comment_id, INetCallBack back)
        {
            // Deletes one comment by comment_id. The user is identified only by the session sid.
            requestId++;
            NetPackage pkg = new NetPackage();
            pkg.requestId = requestId;
            pkg.requestStr = "json={\"id\":\"" + requestId.ToString() + "\",\"cmd\":\"place_deletecomment\",";
            pkg.requestStr += requestHead;
            pkg.requestStr += "\"sid\":\"" + app.login.data.sid + "\"";
            pkg.requestStr += ",\"data\":{\"comment_id\":\"" + comment_id + "\"";
            pkg.requestStr += "}}";

            pkg.back = back;
            AddRequest(pkg);
            return requestId;
        }

        public int ReportPlace(string id, INetCallBack back)
        {
            // Flags a place as inappropriate by id. ReportUser builds the same body under
            // people_inappropriate.
            requestId++;
            string requestStr = "json={\"id\":\"" + requestId.ToString() + "\",\"cmd\":\"place_inappropriate\",";
            requestStr += requestHead;
            requestStr += "\"sid\":\"" + app.login.data.sid + "\"";
            requestStr += ",\"data\":{\"id\":\"" + id + "\"";
            requestStr += "}}";

            NetPackage pkg = new NetPackage();
            pkg.requestId = requestId;
            pkg.requestStr = requestStr;
            pkg.back = back;
            AddRequest(pkg);
            return requestId;
        }

        public int ReportUser(string id, INetCallBack back)
        {
            // Flags a user as inappropriate by id, with the same body shape as ReportPlace.
            requestId++;
            string requestStr = "json={\"id\":\"" + requestId.ToString() + "\",\"cmd\":\"people_inappropriate\",";
            requestStr += requestHead;
            requestStr += "\"sid\":\"" + app.login.data.sid + "\"";
            requestStr += ",\"data\":{\"id\":\"" + id + "\"";
            requestStr += "}}";

            NetPackage pkg = new NetPackage();
            pkg.requestId = requestId;
            pkg.requestStr = requestStr;
            pkg.back = back;
            AddRequest(pkg);
            return requestId;
        }

        /// <summary>
        /// 删除图片
        /// </summary>
        public int DelPic(string userid, string ids, INetCallBack back)
        {
            // ids is sent as one quoted string, so several ids have to be combined by the caller
            // into whatever list format the server expects. The owner uid comes from the session.
            requestId++;
            string requestStr = "json={\"id\":\"" + requestId.ToString() + "\",\"cmd\":\"place_delpic\",";
            requestStr += requestHead;
            requestStr += "\"sid\":\"" + app.login.data.sid + "\"";
            requestStr += ",\"data\":{\"uid\":\"" + app.login.data.USER_ID + "\"" ;
            requestStr += ",\"ids\":\"" + ids + "\"";
            requestStr += "}}";

            NetPackage pkg = new NetPackage();
            pkg.requestId = requestId;
            pkg.requestStr = requestStr;
            pkg.back = back;
            AddRequest(pkg);
            return requestId;
        }
        public int DelPlace(string placeids, INetCallBack back)
        {
            // Same pattern as DelPic, with placeids as one quoted string under place_delplace.
            requestId++;
            string requestStr = "json={\"id\":\"" + requestId.ToString() + "\",\"cmd\":\"place_delplace\",";
            requestStr += requestHead;
            requestStr += "\"sid\":\"" + app.login.data.sid + "\"";
            requestStr += ",\"data\":{\"uid\":\"" + app.login.data.USER_ID + "\"";
            requestStr += ",\"placeids\":\"" + placeids + "\"";
            requestStr += "}}";

            NetPackage pkg = new NetPackage();
            pkg.requestId = requestId;
            pkg.requestStr = requestStr;
            pkg.back = back;
            AddRequest(pkg);
            return requestId;
        }

        public int GetLocationDesc(INetCallBack back,double lat,double lon)
        {
            // Coordinates are formatted with double.ToString, and fromgypsii is fixed to "false".
            requestId++;
            NetPackage pkg = new NetPackage();
            pkg.requestId = requestId;
            pkg.requestStr = "json={\"id\":\"" + requestId.ToString() + "\",\"cmd\":\"location_locdesc\",";
            pkg.requestStr += requestHead;
            pkg.requestStr += "\"sid\":\"" + app.login.data.sid + "\"";
            pkg.requestStr += ",\"data\":{\"uid\":\"" + app.login.data.USER_ID + "\"";
            pkg.requestStr += ",\"latitude\":\"" + lat.ToString() + "\"";
            pkg.requestStr += ",\"longitude\":\"" + lon.ToString() + "\"";
            pkg.requestStr += ",\"fromgypsii\":\"false\"";
            pkg.requestStr += "}}";


            pkg.back = back;
            AddRequest(pkg);

            return requestId;
        }

        /// <summary>
        /// 获取用户定义的标签
        /// </summary>
        /// <param name="back"></param>
        /// <returns></returns>
        public int GetTags(INetCallBack back)
        {
            // Gets the user-defined tags of the logged-in uid.
            requestId++;
            NetPackage pkg = new NetPackage();
            pkg.requestId = requestId;
            pkg.requestStr = "json={\"id\":\"" + requestId.ToString() + "\",\"cmd\":\"people_tags\",";
            pkg.requestStr += requestHead;
            pkg.requestStr += "\"sid\":\"" + app.login.data.sid + "\"";
            pkg.requestStr += ",\"data\":{\"uid\":\"" + app.login.data.USER_ID + "\"";
            pkg.requestStr += "}}";

            pkg.back = back;
            AddRequest(pkg);
            return requestId;
        }

        /// <summary>
        /// 获取国家
        /// </summary>
        /// <param name="back"></param>
        /// <returns></returns>
        public int GetCountry(INetCallBack back)
        {
            // Requests the country list with offset fixed to "0".
            requestId++;
            string requestStr = "json={\"id\":\"" + requestId.ToString() + "\",\"cmd\":\"search_getcountry\",";
            requestStr += requestHead;
            requestStr += "\"sid\":\"" + app.login.data.sid + "\"";
            requestStr += ",\"data\":{\"offset\":\"" + ("0") + "\"";
            requestStr += "}}";

            NetPackage pkg = new NetPackage();
            pkg.requestId = requestId;
            pkg.requestStr = requestStr;
            pkg.back = back;
            AddRequest(pkg);
            return requestId;
        }

        /// <summary>
        /// 获取省份
        /// </summary>
        /// <param name="Country"></param>
        /// <param name="back"></param>
        /// <returns></returns>
        public int GetProvince(string Country, INetCallBack back)
        {
            // Requests the provinces for the given country.
            requestId++;
            string requestStr = "json={\"id\":\"" + requestId.ToString() + "\",\"cmd\":\"search_getprovince\",";
            requestStr += requestHead;
            requestStr += "\"sid\":\"" + app.login.data.sid + "\"";
            requestStr += ",\"data\":{\"country\":\"" + Country + "\"";
            requestStr += "}}";

            NetPackage pkg = new NetPackage();
            pkg.requestId = requestId;
            pkg.requestStr = requestStr;
            pkg.back = back;
            AddRequest(pkg);
            return requestId;
        }

        /// <summary>
        /// 获取城市
        /// </summary>
        /// <param name="Country"></param>
        /// <param name="province"></param>
        /// <param name="back"></param>
        /// <returns></returns>
        public int GetCity(string Country, string province, INetCallBack back)
        {
            // Both province and country are needed to narrow the city list.
            requestId++;
            string requestStr = "json={\"id\":\"" + requestId.ToString() + "\",\"cmd\":\"search_getcity\",";
            requestStr += requestHead;
            requestStr += "\"sid\":\"" + app.login.data.sid + "\"";
            requestStr += ",\"data\":{\"province\":\"" + province + "\"";
            requestStr += ",\"country\":\"" + Country + "\"";
            requestStr += "}}";

            NetPackage pkg = new NetPackage();
            pkg.requestId = requestId;
            pkg.requestStr = requestStr;
            pkg.back = back;
            AddRequest(pkg);
            return requestId;
        }

        /// <summary>
        /// 拉黑
        /// </summary>
        /// <param name="userid"></param>
        /// <param name="action">block、unblock</param>
        /// <param name="back"></param>
        /// <returns></returns>
        public int SetBlock(string userid, string action, INetCallBack back)
        {
            // Same people_block command as SendPeopleBlock, with selfid first.
            requestId++;
            string requestStr = "json={\"id\":\"" + requestId.ToString() + "\",\"cmd\":\"people_block\",";
            requestStr += requestHead;
            requestStr += "\"sid\":\"" + app.login.data.sid + "\"";
            requestStr += ",\"data\":{\"selfid\":\"" + app.login.data.USER_ID+ "\"" ;
            requestStr += ",\"userid\":\"" + userid + "\"";
            requestStr += ",\"action\":\"" + action + "\"";



            requestStr += "}}";

            NetPackage pkg = new NetPackage();
            pkg.requestId = requestId;
            pkg.requestStr = requestStr;
            pkg.back = back;
            AddRequest(pkg);
            return requestId;
        }

        /// <summary>
        /// 获取已关注的用户，用于提示
        /// </summary>
        /// <param name="searchkey"></param>
        /// <param name="back"></param>
        /// <returns></returns>
        public int SearchMyFollowList(string searchkey, INetCallBack back)
        {
            // type is fixed to "follow", so the search looks only among users the current user
            // follows.
            requestId++;
            NetPackage pkg = new NetPackage();
            pkg.requestId = requestId;
            pkg.requestStr = "json={\"id\":\"" + requestId.ToString() + "\",\"cmd\":\"search_searchmy\",";
            pkg.requestStr += requestHead;
            pkg.requestStr += "\"sid\":\"" + app.login.data.sid + "\"";
            pkg.requestStr += ",\"data\":{\"userid\":\"" + app.login.data.USER_ID + "\"";
            pkg.requestStr += ",\"type\":\"follow\"";
            pkg.requestStr += ",\"searchkey\":\"" + searchkey+ "\"";
            pkg.requestStr += "}}";

            pkg.back = back;
            AddRequest(pkg);
            return requestId;
        }

        /// <summary>
        /// 最新分享页面
        /// </summary>
        public int GetPlaceNews(int num, int offset, INetCallBack back)
        {
            // Paged request for the latest shared places, with no user id in data.
            requestId++;
            NetPackage pkg = new NetPackage();
            pkg.requestId = requestId;
            pkg.requestStr = "json={\"id\":\"" + requestId.ToString() + "\",\"cmd\":\"place_news\",";
            pkg.requestStr += requestHead;
            pkg.requestStr += "\"sid\":\"" + app.login.data.sid + "\"";
            pkg.requestStr += ",\"data\":{\"offset\":\"" + offset.ToString() + "\"";
            pkg.requestStr += ",\"num\":\"" + num.ToString() + "\"";
            pkg.requestStr += "}}";

            pkg.back = back;
            AddRequest(pkg);
            return requestId;
        }

        /// <summary>
        /// 发送失败日志
        /// </summary>
        /// <param name="type"></param>
        /// <param name="log"></param>
        /// <param name="back"></param>
        /// <returns></returns>
        public int SendErrorLog(string type, string log, INetCallBack back)
        {
            // Here requestHead comes right after id and cmd follows it, which is still the same
            // JSON object. sid and uid are added only when app.login and its data exist; otherwise
            // uid is "0" and sid is left out. The cleaned log is URL-encoded before it is quoted.
            requestId++;
            NetPackage pkg = new NetPackage();
            pkg.requestId = requestId;
            pkg.requestStr = "json={\"id\":\"" + requestId.ToString() + "\"," + requestHead + "\"cmd\":\"message_havenewmsg\"";
            if (app.login != null && app.login.data != null)
            {
                pkg.requestStr += ",\"sid\":\"" + app.login.data.sid + "\"";
            }
            pkg.requestStr += ",\"data\":{\"type\":\"" + type + "\"";
            log = ConstData.StringTrimSpecial(log);
            pkg.requestStr += ",\"log\":\"" + System.Net.HttpUtility.UrlEncode(log) + "\"";
            pkg.requestStr += ",\"from_date\":\"" + ("0") + "\"";
             if (app.login != null && app.login.data != null)
                {
            pkg.requestStr += ",\"uid\":\"" + app.login.data.USER_ID + "\"";
             }
            else
             {
              pkg.requestStr += ",\"uid\":\"" +("0") + "\"";
             }
          
            pkg.requestStr += "}}";
           

            pkg.back = back;
            AddRequest(pkg);
            return requestId;
        }

        /// <summary>
        /// 发送CDN失败日志
        /// </summary>
        /// <param name="type"></param>
        /// <param name="log"></param>
        /// <param name="back"></param>
        /// <returns></returns>
        public int SendCDNErrorLog(string type, string log, INetCallBack back)
        {
            requestId++;
            NetPackage pkg = new NetPackage();
            pkg.requestId = requestId;
            // Built like SendErrorLog, except that the log is inserted without quotes or URL
            // encoding. The caller's log text therefore has to be a complete JSON value by itself.
            pkg.requestStr = "json={\"id\":\"" + requestId.ToString() + "\"," + requestHead + "\"cmd\":\"message_havenewmsg\"";
            if (app.login != null && app.login.data != null)
            {
                pkg.requestStr += ",\"sid\":\"" + app.login.data.sid + "\"";
            }
            pkg.requestStr += ",\"data\":{\"type\":\"" + type + "\"";
            log = ConstData.StringTrimSpecial(log);
            pkg.requestStr += ",\"log\":" + (log) + "";
            pkg.requestStr += ",\"from_date\":\"" + ("0") + "\"";
            if (app.login != null && app.login.data != null)
            {
                pkg.requestStr += ",\"uid\":\"" + app.login.data.USER_ID + "\"";
            }
            else
            {
                pkg.requestStr += ",\"uid\":\"" + ("0") + "\"";
            }

            pkg.requestStr += "}}";


            pkg.back = back;
            AddRequest(pkg);
            return requestId;
        }

        /// <summary>
        /// 发送查询
        /// </summary>
        /// <param name="num"></param>
        /// <param name="offset"></param>
        /// <param name="searchKey"></param>
        /// <param name="back"></param>
        /// <returns></returns>
        public int SearchPlaces(int num, int offset, string searchKey, INetCallBack back)
        {
            // Place search by key with paging. Only the session sid identifies the user.
            requestId++;
            NetPackage pkg = new NetPackage();
            pkg.requestId = requestId;
            pkg.requestStr = "json={\"id\":\"" + requestId.ToString() + "\",\"cmd\":\"search_place\",";
            pkg.requestStr += requestHead;
            pkg.requestStr += "\"sid\":\"" + app.login.data.sid + "\"";
            pkg.requestStr += ",\"data\":{\"offset\":\"" + offset.ToString() + "\"";
            pkg.requestStr += ",\"num\":\"" + num.ToString() + "\"";
            pkg.requestStr += ",\"searchkey\":\"" + searchKey + "\"";
            pkg.requestStr += "}}";

            pkg.back = back;
            AddRequest(pkg);
            return requestId;
        }


        /// <summary>
        /// 获取未读留言
        /// </summary>
        /// <param name="back"></param>
        /// <returns></returns>
        public int GetHaveNewMessage(INetCallBack back)
        {
            // from_date is the current UTC time in whole Unix seconds, obtained by subtracting the
            // tick count at 1970-01-01 and dividing by ten million ticks per second. For example,
            // a time 90 seconds after that point gives "90".
            requestId++;
            NetPackage pkg = new NetPackage();
            pkg.requestId = requestId;
            pkg.requestStr = "json={\"id\":\"" + requestId.ToString() + "\",\"cmd\":\"message_havenewmsg\",";
            pkg.requestStr += requestHead;
            pkg.requestStr += "\"sid\":\"" + app.login.data.sid + "\"";
            pkg.requestStr += ",\"data\":{\"uid\":\"" + app.login.data.USER_ID + "\"";
            pkg.requestStr += ",\"from_date\":\"" + ((DateTime.UtcNow.Ticks - 621355968000000000) / 10000000).ToString() + "\"";
            pkg.requestStr += "}}";

            pkg.back = back;
            AddRequest(pkg);
            return requestId;
        }

        /// <summary>
        /// 获取热门标签
        /// </summary>
        public int GetHotTags(INetCallBack back)
        {
            // data is sent as an empty object, so the body ends with {}} after sid.
            requestId++;
            NetPackage pkg = new NetPackage();
            pkg.requestId = requestId;
            pkg.requestStr = "json={\"id\":\"" + requestId.ToString() + "\",\"cmd\":\"people_gettags\",";
            pkg.requestStr += requestHead;
            pkg.requestStr += "\"sid\":\"" + app.login.data.sid + "\"";
            pkg.requestStr += ",\"data\":{";
            pkg.requestStr += "}}";

            pkg.back = back;
            AddRequest(pkg);
            return requestId;
        }

        /// <summary>
        /// 主页-类型
        /// </summary>
        /// <param name="num"></param>
        /// <param name="offset"></param>
        /// <param name="back"></param>
        /// <returns></returns>
        public int GetStarStation(int num, int offset, INetCallBack back)
        {
            // When app.login is null the sid is sent as an empty string, so this request can be
            // made before login. When app.login exists, app.login.data is read directly.
            requestId++;
            NetPackage pkg = new NetPackage();
            pkg.requestId = requestId;
            pkg.requestStr = "json={\"id\":\"" + requestId.ToString() + "\"," +requestHead+ "\"cmd\":\"star_station\"";
            if (app.login != null)
            {
                pkg.requestStr += ",\"sid\":\"" + app.login.data.sid + "\"";
            }
            else
            {
            pkg.requestStr += ",\"sid\":\"" +("") + "\"";
            }
            pkg.requestStr += ",\"data\":{\"offset\":\"" + offset + "\"";
            pkg.requestStr += ",\"num\":\"" + num + "\"";
            pkg.requestStr += "}}";

            pkg.back = back;
            AddRequest(pkg);
            return requestId;
        }

        /// <summary>
        /// 热门用户
        /// </summary>
        /// <param name="num"></param>
        /// <param name="offset"></param>
        /// <param name="type">1,hot;2,influence</param>
        public int GetHotUser(int num, int offset, int type, INetCallBack back)
        {
            // Uses the same login fallback as GetStarStation. type is appended as its integer
            // digits.
            requestId++;
            NetPackage pkg = new NetPackage();
            pkg.requestId = requestId;
            pkg.requestStr = "json={\"id\":\"" + requestId.ToString() + "\"," + requestHead + "\"cmd\":\"people_hotuser\"";
            if (app.login != null)
            {
                pkg.requestStr += ",\"sid\":\"" + app.login.data.sid + "\"";
            }
            else
            {
                pkg.requestStr += ",\"sid\":\"" + ("") + "\"";
            }
            pkg.requestStr += ",\"data\":{\"offset\":\"" + offset + "\"";
            pkg.requestStr += ",\"num\":\"" + num + "\"";
            pkg.requestStr += ",\"type\":\"" + type + "\"";
            pkg.requestStr += "}}";

            pkg.back = back;
            AddRequest(pkg);
            return requestId;
        }

        /// <summary>
        /// 附近的人
        /// </summary>
        public int GetNearByUser(string fromgypsii, double lat, double lon, int distance, int num, int offset, INetCallBack back)
        {
            // Both sid and user_id fall back to empty strings when app.login is null. lat and lon
            // are doubles formatted by implicit conversion, and distance is an integer.
            requestId++;
            NetPackage pkg = new NetPackage();
            pkg.requestId = requestId;
            pkg.requestStr = "json={\"id\":\"" + requestId.ToString() + "\"," + requestHead + "\"cmd\":\"people_nearbyuser\"";
            if (app.login != null)
            {
                pkg.requestStr += ",\"sid\":\"" + app.login.data.sid + "\"";
            }
            else
            {
                pkg.requestStr += ",\"sid\":\"" + ("") + "\"";
            }
            pkg.requestStr += ",\"data\":{\"offset\":\"" + offset + "\"";
            pkg.requestStr += ",\"num\":\"" + num + "\"";
            if (app.login != null)
            {
                pkg.requestStr += ",\"user_id\":\"" + app.login.data.USER_ID + "\"";
            }
            else
            {
                pkg.requestStr += ",\"user_id\":\"" + ("") + "\"";
            }
            pkg.requestStr += ",\"fromgypsii\":\"" + fromgypsii + "\"";
            pkg.requestStr += ",\"latitude\":\"" + lat + "\"";
            pkg.requestStr += ",\"longitude\":\"" + lon + "\"";
            pkg.requestStr += ",\"distance\":\"" + distance + "\"";
            pkg.requestStr += "}}";

            pkg.back = back;
            AddRequest(pkg);
            return requestId;
        }

        /// <summary>
        /// Unlike GetStarStation, the sid key is left out entirely when app.login is null.
        /// </summary>
        public int GetPlaceLatestPhotos(int num, int offset, INetCallBack back)
        {
            requestId++;
            NetPackage pkg = new NetPackage();
            pkg.requestId = requestId;
            pkg.requestStr = "json={\"id\":\"" + requestId.ToString() + "\"," + requestHead + "\"cmd\":\"place_getlatestphotos\"";
            if (app.login != null)
            {
                pkg.requestStr += ",\"sid\":\"" + app.login.data.sid + "\"";
            }
            pkg.requestStr += ",\"data\":{\"offset\":\"" + offset + "\"";
            pkg.requestStr += ",\"num\":\"" + num + "\"";
            pkg.requestStr += "}}";

            pkg.back = back;
            AddRequest(pkg);
            return requestId;
        }

        /// <summary>
        /// type is a byte appended as its decimal value, so 2 becomes "2".
        /// </summary>
        public int GetPlaceHotestPlaces(int num, int offset, byte type, INetCallBack back)
        {
            requestId++;
            NetPackage pkg = new NetPackage();
            pkg.requestId = requestId;
            pkg.requestStr = "json={\"id\":\"" + requestId.ToString() + "\"," + requestHead + "\"cmd\":\"place_gethottestplaces\"";
            if (app.login != null)
            {
                pkg.requestStr += ",\"sid\":\"" + app.login.data.sid + "\"";
            }
            pkg.requestStr += ",\"data\":{\"offset\":\"" + offset + "\"";
            pkg.requestStr += ",\"num\":\"" + num + "\"";
            pkg.requestStr += ",\"type\":\"" + type + "\"";
            pkg.requestStr += "}}";

            pkg.back = back;
            AddRequest(pkg);
            return requestId;
        }

        /// <summary>
        /// There is no data object, and the sid is included only when app.login is set, before the
        /// outer object is closed.
        /// </summary>
        public int GetPlaceSquare(INetCallBack back)
        {
            requestId++;
            NetPackage pkg = new NetPackage();
            pkg.requestId = requestId;
            pkg.requestStr = "json={\"id\":\"" + requestId.ToString() + "\"," + requestHead + "\"cmd\":\"place_square\"";
            if (app.login != null)
            {
                pkg.requestStr += ",\"sid\":\"" + app.login.data.sid + "\"";
            }
            pkg.requestStr += "}";

            pkg.back = back;
            AddRequest(pkg);
            return requestId;
        }

        /// <summary>
        /// Always reads app.login.data.sid. update_time is passed through as the caller's string.
        /// </summary>
        public int GetCategoryDetail(int num, int offset, string type, string updateTime, INetCallBack back)
        {
            requestId++;
            NetPackage pkg = new NetPackage();
            pkg.requestId = requestId;
            pkg.requestStr = "json={\"id\":\"" + requestId.ToString() + "\"," + requestHead + "\"cmd\":\"place_elitelist\"";
            pkg.requestStr += ",\"sid\":\"" + app.login.data.sid + "\"";
            pkg.requestStr += ",\"data\":{\"offset\":\"" + offset + "\"";
            pkg.requestStr += ",\"num\":\"" + num + "\"";
            pkg.requestStr += ",\"type\":\"" + type + "\"";
            pkg.requestStr += ",\"update_time\":\"" + updateTime + "\"";
            pkg.requestStr += "}}";

            pkg.back = back;
            AddRequest(pkg);
            return requestId;
        }
        
        /// <summary>
        /// is_need_comment is an integer sent as a quoted number. The sid is optional, as in the
        /// other square requests.
        /// </summary>
        public int GetSquareDetail(int num, int offset, string type,string sub_type,int is_need_comment, string updateTime,string place_id, INetCallBack back)
        {
            requestId++;
            NetPackage pkg = new NetPackage();
            pkg.requestId = requestId;
            pkg.requestStr = "json={\"id\":\"" + requestId.ToString() + "\"," + requestHead + "\"cmd\":\"place_squaredetail\"";
            if (app.login != null)
            {
                pkg.requestStr += ",\"sid\":\"" + app.login.data.sid + "\"";
            }
            pkg.requestStr += ",\"data\":{\"offset\":\"" + offset + "\"";
            pkg.requestStr += ",\"num\":\"" + num + "\"";
            pkg.requestStr += ",\"type\":\"" + type + "\"";
            pkg.requestStr += ",\"sub_type\":\"" + sub_type + "\"";
            pkg.requestStr += ",\"is_need_comment\":\"" + is_need_comment + "\"";
            pkg.requestStr += ",\"update_time\":\"" + updateTime + "\"";
            pkg.requestStr += ",\"place_id\":\"" + place_id + "\"";
            pkg.requestStr += "}}";

            pkg.back = back;
            AddRequest(pkg);
            return requestId;
        }

        /// <summary>
        /// Sends user_id in data under the session sid.
        /// </summary>
        public int Shake_Zombie(string user_id, INetCallBack back)
        {
            requestId++;
            NetPackage pkg = new NetPackage();
            pkg.requestId = requestId;
            pkg.requestStr = "json={\"id\":\"" + requestId.ToString() + "\"," + requestHead + "\"cmd\":\"zombie_shake\"";
            pkg.requestStr += ",\"sid\":\"" + app.login.data.sid + "\"";
            pkg.requestStr += ",\"data\":{\"user_id\":\"" + user_id + "\"";
            pkg.requestStr += "}}";

            pkg.back = back;
            AddRequest(pkg);
            return requestId;
        }

        /// <summary>
        /// Because a new NetPackage starts with requestId 0 and requestStr null, the += forms here
        /// give the same values as plain assignment. title is cleaned and sent only when non-empty,
        /// tags only when non-empty, and connect_list is inserted as raw JSON.
        /// </summary>
        public int v2_place_addpicdetail(string file, string audio, int audio_length ,string title, string tags, string connect_list, bool setLocation, string loc_desc, bool isBlur, bool isRotate, int effect, double lat, double lon,string is_album,string is_frame, INetCallBack back)
        {
            requestId++;
            NetPackage pkg = new NetPackage();
            pkg.requestId += requestId;
            pkg.requestStr += "json={\"id\":\"" + requestId.ToString() + "\",\"cmd\":\"v2_place_addpicdetail\"," + requestHead;
            pkg.requestStr += "\"sid\":\"" + app.login.data.sid + "\"";
            pkg.requestStr += ",\"data\":{\"uid\":\"" + app.login.data.USER_ID + "\"";
            if (!string.IsNullOrEmpty(title))
            {
                title = ConstData.StringTrimSpecial(title);
                pkg.requestStr += ",\"title\":\"" + title + "\"";
            }
            if (!string.IsNullOrEmpty(tags))
            {
                pkg.requestStr += ",\"tags\":\"" + tags + "\"";
            }
            pkg.requestStr += ",\"connect_list\":" + connect_list;
            pkg.requestStr += ",\"audio\":\"" + audio + "\"";
            pkg.requestStr += ",\"file\":\"" + file + "\"";
            pkg.requestStr += ",\"audio_length\":\"" + audio_length + "\"";
            // Location keys are added only when setLocation is true. Longitude goes under the key
            // long, not lon. Blur and rotate are sent as "1" or "0", and fromgypsii is always
            // "FALSE".
            if (setLocation)
            {
                pkg.requestStr += ",\"setlocation\":\"" + "TRUE" + "\"";
                pkg.requestStr += ",\"lat\":\"" + lat.ToString() + "\"";
                pkg.requestStr += ",\"long\":\"" + lon.ToString() + "\"";
                pkg.requestStr += ",\"loc_desc\":\"" + loc_desc + "\"";
            }
            pkg.requestStr += ",\"effect\":\"" + effect.ToString() + "\"";
            if (isBlur)
                pkg.requestStr += ",\"is_blur\":\"" + "1" + "\"";
            else
                pkg.requestStr += ",\"is_blur\":\"" + "0" + "\"";
            if (isRotate)
                pkg.requestStr += ",\"is_rotate\":\"" + "1" + "\"";
            else
                pkg.requestStr += ",\"is_rotate\":\"" + "0" + "\"";
            pkg.requestStr += ",\"is_album\":\"" + is_album + "\"";
            pkg.requestStr += ",\"is_frame\":\"" + is_frame + "\"";
            pkg.requestStr += ",\"fromgypsii\":\"" + ("FALSE") + "\"";
            pkg.requestStr += "}}";
            pkg.back = back;
            AddRequest(pkg);

            return requestId;
        }

        public int V2_Place_Play(string user_id, string place_id, INetCallBack back)
        {
            // Sends the user and place ids for v2_place_play under the session.
            requestId++;
            NetPackage pkg = new NetPackage();
            pkg.requestId = requestId;
            pkg.requestStr = "json={\"id\":\"" + requestId.ToString() + "\"," + requestHead + "\"cmd\":\"v2_place_play\"";
            pkg.requestStr += ",\"sid\":\"" + app.login.data.sid + "\"";
            pkg.requestStr += ",\"data\":{\"user_id\":\"" + user_id + "\"";
            pkg.requestStr += ",\"place_id\":\"" + place_id + "\"";
            pkg.requestStr += "}}";

            pkg.back = back;
            AddRequest(pkg);
            return requestId;
        }

        public int V2_Place_GetNewFilter(INetCallBack back)
        {
            // Has no data object; the body ends right after sid.
            requestId++;
            NetPackage pkg = new NetPackage();
            pkg.requestId = requestId;
            pkg.requestStr = "json={\"id\":\"" + requestId.ToString() + "\"," + requestHead + "\"cmd\":\"v2_place_getnewfilter\"";
            pkg.requestStr += ",\"sid\":\"" + app.login.data.sid + "\"";
            pkg.requestStr += "}";

            pkg.back = back;
            AddRequest(pkg);

            return requestId;
        }

        public int Security_Allpermissions(string locpermissions, INetCallBack back)
        {
            // searchable is fixed to "TRUE" and permissions to "PUBLIC", and the user id is sent
            // under id. Only locpermissions comes from the caller.
            requestId++;
            NetPackage pkg = new NetPackage();
            pkg.requestId = requestId;
            pkg.requestStr = "json={\"id\":\"" + requestId.ToString() + "\"," + requestHead + "\"cmd\":\"security_allpermissions\"";
            pkg.requestStr += ",\"sid\":\"" + app.login.data.sid + "\"";
            pkg.requestStr += ",\"data\":{\"id\":\"" + app.login.data.USER_ID + "\"";
            pkg.requestStr += ",\"searchable\":\"" + "TRUE" + "\"";
            pkg.requestStr += ",\"permissions\":\"" + "PUBLIC" + "\"";
            pkg.requestStr += ",\"locpermissions\":\"" + locpermissions + "\"";
            pkg.requestStr += "}}";

            pkg.back = back;
            AddRequest(pkg);

            return requestId;
        }

        public int UpLoadAction_Chain(string action_chain, INetCallBack back)
        {
            // Uses the message_havenewmsg command with an action_chain field, and stamps the same
            // Unix-seconds from_date computed in GetHaveNewMessage.
            requestId++;
            NetPackage pkg = new NetPackage();
            pkg.requestId = requestId;
           
            pkg.requestStr = "json={\"id\":\"" + requestId.ToString() + "\",\"cmd\":\"message_havenewmsg\"," + requestHead;
            pkg.requestStr += "\"sid\":\"" + app.login.data.sid + "\"";
            pkg.requestStr += ",\"data\":{\"uid\":\"" + app.login.data.USER_ID + "\"";
            pkg.requestStr += ",\"action_chain\":\"" + action_chain + "\"";
            pkg.requestStr += ",\"from_date\":\"" + ((DateTime.UtcNow.Ticks - 621355968000000000) / 10000000).ToString() + "\"";
            pkg.requestStr += "}}";

            pkg.back = back;
            AddRequest(pkg);
            return requestId;
        }

        public int V2_Device_Active(string device_identity, INetCallBack back)
        {
            // Sends only device_identity, with no session sid, so it can run before login.
            requestId++;
            NetPackage pkg = new NetPackage();
            pkg.requestId = requestId;

            pkg.requestStr = "json={\"id\":\"" + requestId.ToString() + "\"," + requestHead + "\"cmd\":\"v2_device_active\"";
            pkg.requestStr += ",\"data\":{\"device_identity\":\"" + device_identity + "\"";
            pkg.requestStr += "}}";

            pkg.back = back;
            AddRequest(pkg);
            return requestId;
        }

        /// <summary>
        /// When no push channel URI exists, the method returns a fresh id without queuing anything,
        /// so its callback is never called for that id. Otherwise the URI is sent as token with
        /// device_type "1" and sub_app_type "0".
        /// </summary>
        public int People_DeleteiPhoneToken(INetCallBack back)
        {
            requestId++;
            NetPackage pkg = new NetPackage();
            pkg.requestId = requestId;
                   
            pkg.requestStr = "json={\"id\":\"" + requestId.ToString() +"\",\"cmd\":\"people_deleteiphonetoken\"," + requestHead;
            pkg.requestStr += "\"sid\":\"" + app.login.data.sid + "\"";

            string channelUrl = app.tudingpush.GetHttpChannelUri();
            if (string.IsNullOrEmpty(channelUrl))
                return requestId;
            pkg.requestStr += ",\"data\":{\"token\":\"" + channelUrl + "\"";
            pkg.requestStr += ",\"device_type\":\"" + "1" + "\"";
            pkg.requestStr += ",\"sub_app_type\":\"" + "0" + "\"";
            pkg.requestStr += "}}";

            pkg.back = back;
            AddRequest(pkg);
            return requestId;
        }

        public int Place_CustomizedSquare(INetCallBack back)
        {
            // Has no data object; only the session sid is sent.
            requestId++;
            NetPackage pkg = new NetPackage();
            pkg.requestId = requestId;

            pkg.requestStr = "json={\"id\":\"" + requestId.ToString() + "\"," + requestHead + "\"cmd\":\"place_customizedsquare\"";
            pkg.requestStr += ",\"sid\":\"" + app.login.data.sid + "\"";
            pkg.requestStr += "}";

            pkg.back = back;
            AddRequest(pkg);
            return requestId;
        }

        public int V2_Place_CustomizedsquareDetail(int num, string since_id, string type,string sub_type,string latitude,string longitude,string fromgypsii,INetCallBack back)
        {
            // The sid is included only when app.login is set. Everything else, including since_id
            // and the coordinates, is copied from the caller's strings, and num is appended as its
            // digits.
            requestId++;
            NetPackage pkg = new NetPackage();
            pkg.requestId = requestId;
            pkg.requestStr = "json={\"id\":\"" + requestId.ToString() + "\"," + requestHead + "\"cmd\":\"v2_place_customizedsquaredetail\"";
            if (app.login != null)
                pkg.requestStr += ",\"sid\":\"" + app.login.data.sid + "\"";
            pkg.requestStr += ",\"data\":{\"num\":\"" + num + "\"";
            pkg.requestStr += ",\"type\":\"" + type + "\"";
            pkg.requestStr += ",\"sub_type\":\"" + sub_type + "\"";
            pkg.requestStr += ",\"latitude\":\"" + latitude + "\"";
            pkg.requestStr += ",\"longitude\":\"" + longitude + "\"";
            pkg.requestStr += ",\"fromgypsii\":\"" + fromgypsii + "\"";
            pkg.requestStr += ",\"since_id\":\"" + since_id + "\"";
            pkg.requestStr += "}}";
            

            pkg.back = back;
            AddRequest(pkg);

            return requestId;

        }
    }
}
