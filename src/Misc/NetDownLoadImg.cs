/*
 * Downloads images by URL one at a time through a single WebClient, caches each result as a JPEG
 * in isolated storage, and hands the decoded bitmap to an Image control or to a callback. Callers
 * queue an NetImagePkg through AddRequest, and Request serves it. A cache hit is decoded from the
 * stored file; a miss starts a download. Each cache hit, successful or failed completion, and
 * timeout removes its package and calls Request on the new head of the queue. A DispatcherTimer
 * bounds each download: on timeout the head is dropped and its URL recorded, and after repeated
 * timeouts a failure report is sent. The request counter, cache folder, save count and file lock
 * are static and shared by all instances, and cached images can also be copied to the phone's
 * picture library, optionally watermarked.
 */
using System;
using System.Device.Location;
using System.IO;
using System.IO.IsolatedStorage;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Media;
using Microsoft.Phone.Tasks;

namespace syvinor.Misc
{
    /// <summary>
    /// Each instance has its own queue, timer and WebClient but shares request ids, the cache
    /// folder and the file lock with the others.
    /// </summary>
    public class NetDownLoadImg
    {
        /// <summary>
        /// Serializes opening cache files in Request and GetPhotoStreamByUrl; being static, it
        /// spans all instances.
        /// </summary>
        private static object lockObj = new object();
        /// <summary>
        /// Incremented by every accepted AddRequest on any instance, so ids grow in the order
        /// packages are created; the completion handler relies on this to recognize results whose
        /// package was already removed.
        /// </summary>
        public static  int requestId = 0;

        /// <summary>
        /// Isolated-storage folder holding the cached images; DeleteAllTmpimg removes it
        /// completely.
        /// </summary>
        public static string imagedirectory = "imageTmp";
        /// <summary>
        /// Images saved since the last purge; SaveImage purges once it passes
        /// ConstData.TEMPIMAGENUM and the purge resets it to zero. It lives only in memory, so it
        /// restarts at zero with each process.
        /// </summary>
        public static int imageNum = 0;
        /// <summary>
        /// Pending requests in order; the head pkgs[0] is treated as the one being served, which is
        /// why timer_Tick drops pkgs[0] and RestartRequest serves pkgs[0].
        /// </summary>
        List<NetImagePkg> pkgs = new List<NetImagePkg>();

        /// <summary>
        /// URLs whose downloads timed out since the last successful download; cleared on success
        /// and reported by SendCDNError.
        /// </summary>
        List<string> failImageURL = new List<string>();
        /// <summary>
        /// Consecutive timeouts; any successful download resets it to zero.
        /// </summary>
        private int failImgNum = 0;
        /// <summary>
        /// Guards SendCDNError against re-entry.
        /// </summary>
        private bool isSendingCDNError = false;
        /// <summary>
        /// Per-download timeout; every Start and Stop is posted through
        /// Deployment.Current.Dispatcher, so they run on the UI thread in the order they were
        /// posted.
        /// </summary>
        DispatcherTimer timer = new DispatcherTimer();

        /// <summary>
        /// Sets the timeout to ConstData.NETDOWNIMAGETIMER seconds and hooks the tick; the timer
        /// stays stopped until the first download begins.
        /// </summary>
        public  NetDownLoadImg(int wclNum )
        {
            timer.Interval = TimeSpan.FromSeconds(ConstData.NETDOWNIMAGETIMER);
            timer.Tick += new EventHandler(timer_Tick);
        }

        /// <summary>
        /// Same as calling NetDownLoadImg(1).
        /// </summary>
        public NetDownLoadImg()
            : this(1)
        {            
        }

        /// <summary>
        /// Runs when the current download has outlasted the interval. It counts the timeout and,
        /// from the fourth one in a row until a success resets the count, sends the failure report
        /// on every tick. The report goes out before this URL is added, so on the fourth timeout it
        /// lists only the three earlier URLs. Then the head is recorded, cancelled and dropped, and
        /// the next one served.
        /// </summary>
        void timer_Tick(object sender, EventArgs e)
        {
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                timer.Stop();
            });
            failImgNum++;
            if (failImgNum>3)
            {
                SendCDNError();
            }
            if (pkgs.Count > 0 && pkgs[0] != null)
            {
                failImageURL.Add(pkgs[0].imgUri);
                // The package is removed right after, so any completion later reported for its id
                // finds no matching entry.
                webClient.CancelAsync();
                pkgs.RemoveAt(0);
                if (pkgs.Count > 0)
                {
                    // RestartRequest indexes pkgs[0] without checking, hence the count test.
                    RestartRequest();
                }            
            }                     
        }

        /// <summary>
        /// Builds a JSON array with one object per failed URL and passes it to
        /// app.netWork.SendCDNErrorLog with type "1". With URLs a and b it yields
        /// [{"thumbnail_url":"a","detail":"","ip":"","dns":""},{"thumbnail_url":"b",...}]; every
        /// object is written with a trailing comma and the last comma is cut before the closing
        /// bracket. The list is not cleared here, so it keeps growing until a download succeeds.
        /// </summary>
        private void SendCDNError()
        {
            if (isSendingCDNError)
            {
                return;
            }
            isSendingCDNError = true;
                
           
            string detail = "[";
            int failNum = failImageURL.Count;
            bool isNet = NetworkInterface.GetIsNetworkAvailable();
            // Nothing is sent without entries or without a network; with zero entries the comma
            // removal below would also delete the "[" itself.
            if (failNum <= 0 || !isNet)
            {
                isSendingCDNError = false;
                return;
            }
           
            for (int i = 0; i < failNum; i++)
            {
                detail += "{\"thumbnail_url\":\"" + failImageURL[i] + "\"";
                detail += ",\"detail\":\"\"";
                detail += ",\"ip\":\"\"";
                detail += ",\"dns\":\"\"},";
            }            
            detail = detail.Remove(detail.Length - 1, 1);
            detail += "]";
                               

            App app = (App)Application.Current;
            app.netWork.SendCDNErrorLog("1",detail,null);
            isSendingCDNError = false;
        }

        

        /// <summary>
        /// Queues a download whose bitmap is assigned straight to img.Source and returns its id. If
        /// another download is running, the package simply waits until it becomes the head.
        /// </summary>
        public int AddRequest(string uri, Image img)
        {
            requestId++;
            
            NetImagePkg netPkg = new NetImagePkg();
            netPkg.requestId = requestId.ToString();
            
            netPkg.img = img;
            netPkg.imgUri = uri;

            pkgs.Add(netPkg);
            
            Request(netPkg);
           
            return requestId;
        }

        /// <summary>
        /// Queues a URL with neither target nor callback, so the only effect is filling the cache
        /// through SaveImage; the cache-miss paths of GetPhotoStreamByUrl and GetPhotoByUrl use it.
        /// </summary>
        public int AddRequest(string uri)
        {
            requestId++;

            NetImagePkg netPkg = new NetImagePkg();
            netPkg.requestId = requestId.ToString();

            netPkg.img = null;
            netPkg.back = null;
            netPkg.imgUri = uri;

            pkgs.Add(netPkg);

            Request(netPkg);

            return requestId;
        }

        /// <summary>
        /// Appends to the end of the queue; the bitmap is passed to back.ProgressImgCallback
        /// together with the id string.
        /// </summary>
        public int AddRequest(string uri, INetImgCallback back)
        {
            return AddRequest(uri ,-1, back);
        }

        /// <summary>
        /// An empty URL returns -1 without using up an id. Index -1 or above the queue length
        /// appends, any other value inserts there, so 0 makes it the head and a negative value
        /// other than -1 makes List.Insert throw. Example: with 3 queued, index 5 appends and index
        /// 2 inserts before the last.
        /// </summary>
        public int AddRequest(string uri, int index ,INetImgCallback back)
        {
            if (uri.Length <= 0)
                return -1;
            requestId++;

            NetImagePkg netPkg = new NetImagePkg();
            netPkg.requestId = requestId.ToString();

            netPkg.back = back;
            netPkg.imgUri = uri;

             if(index == -1 || index > pkgs.Count)
            {
                do
                {
                    pkgs.Add(netPkg);
                   
                }
                while (false);
            }
            else
            {
                do { pkgs.Insert(index , netPkg); }
                while (false);
            }
           
            Request(netPkg);

            return requestId;
        }

        public static string UriToLocalname(string url)
        {
            string localName = url;
            if (url.Length > 50)
            {
                int exceedCapcity = url.Length - 50;
                localName = url.Remove(0, exceedCapcity);
            }
            localName = localName.Trim();
            localName = localName.Replace(".", "");
            localName = localName.Replace(":", "");
            localName = localName.Replace("\\", "");
            localName = localName.Replace("/", "");
            localName = localName.Replace("\"", "");
            localName = localName.Replace("*", "");
            localName = localName.Replace("?", "");
            localName = localName.Replace("<", "");
            localName = localName.Replace(">", "");
            localName = localName.Replace("|", "");
            localName += ".jpg";
            return localName;
        }

        /// <summary>
        /// On a cache hit, it decodes on the UI thread, delivers, removes the package and recurses
        /// into the next head, so a run of cached entries is handled in one call chain. On a miss,
        /// or when the file cannot be opened, it starts the timer and begins a download, but only
        /// while the WebClient is idle. Otherwise the package stays queued until it is the head.
        /// </summary>
        private void Request(NetImagePkg pkg)
        {
            // Stops the previous download's timeout before this request decides whether to start a
            // new one.
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                timer.Stop();
            });
           
            string localname = UriToLocalname(pkg.imgUri);

            localname = System.IO.Path.Combine(imagedirectory, localname);

            using (IsolatedStorageFile isolatedFile = IsolatedStorageFile.GetUserStoreForApplication())
            {

                if (isolatedFile.FileExists(localname))
                {
                    try
                    {
                        // The stream opened here is closed inside the posted lambda, after the
                        // lock has been released.
                        lock (lockObj)
                        {
                            IsolatedStorageFileStream fileStream = isolatedFile.OpenFile(localname, FileMode.Open, FileAccess.Read);
                            // An empty file is deleted and the queue head is served again; when
                            // this package is the head it now misses the cache and is downloaded.
                            if (fileStream.Length <= 0)
                            {
                                fileStream.Close();

                                fileStream.Dispose();
                                //删除空文件
                                isolatedFile.DeleteFile(localname);
                                if (pkgs.Count > 0)
                                {
                                    RestartRequest();
                                }
                                
                                return;
                            }
                            // BitmapImage is a UI object, so decoding is posted to the UI thread;
                            // an Image target takes precedence over a callback, and a package with
                            // neither discards the bitmap.
                            Deployment.Current.Dispatcher.BeginInvoke(new System.Action(() =>
                            {

                                BitmapImage bmi = new BitmapImage();
                                if (fileStream.Length <= 0)
                                {
                                    return;
                                };

                                bmi.SetSource(fileStream);
                                fileStream.Close();

                                fileStream.Dispose();

                                if (pkg.img != null)
                                    pkg.img.Source = bmi;
                                else
                                {
                                    if (pkg.back != null)
                                        pkg.back.ProgressImgCallback(bmi, pkg.requestId);
                                }
                            }));
                            // The package leaves the queue before the posted decode has run.
                            pkgs.Remove(pkg);
                            if (pkgs.Count > 0)
                            {
                                RestartRequest();
                            }
                        }
                       

                    }
                    catch(Exception ex)
                    {
                        // Opening the cached file failed, so the image is fetched from the network
                        // exactly as on a cache miss.
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            timer.Start();
                        });
                        if (webClient != null && !webClient.IsBusy)
                        {
                            webClient.CancelAsync();
                            webClient.OpenReadCompleted -= OnWebClientOpenReadCompleted;
                            webClient = null;
                            webClient = new WebClient();
                            webClient.OpenReadCompleted += new OpenReadCompletedEventHandler(OnWebClientOpenReadCompleted);
                            webClient.OpenReadAsync(new Uri(pkg.imgUri), pkg.requestId);
                        }
                        else
                        {
                            if (webClient == null)
                            {
                                webClient = new WebClient();
                                webClient.OpenReadCompleted += new OpenReadCompletedEventHandler(OnWebClientOpenReadCompleted);
                                webClient.OpenReadAsync(new Uri(pkg.imgUri), pkg.requestId);
                            }
                        }
                    
                    }
                }
                else
                {
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        timer.Start();
                    });
                    // An idle client is replaced by a new one; detaching the handler first stops
                    // the discarded client from raising completions here. The id passed as user
                    // state lets the completion handler match the result to its package.
                    if (webClient != null && !webClient.IsBusy)
                    {
                        webClient.CancelAsync();
                       
                        webClient.OpenReadCompleted -= OnWebClientOpenReadCompleted;
                        webClient = null;
                        webClient = new WebClient();

                        webClient.OpenReadCompleted += new OpenReadCompletedEventHandler(OnWebClientOpenReadCompleted);
                        webClient.OpenReadAsync(new Uri(pkg.imgUri), pkg.requestId);
                    }
                    else
                    {
                        // Covers a client that is null; a busy client leaves both branches
                        // untaken.
                        if (webClient == null)
                        {
                            webClient = new WebClient();
                            webClient.OpenReadCompleted += new OpenReadCompletedEventHandler(OnWebClientOpenReadCompleted);
                            webClient.OpenReadAsync(new Uri(pkg.imgUri), pkg.requestId);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns an open read stream on the cached file, which the caller must close. On a miss
        /// it queues a cache-only download and returns null, so a later call can succeed. Any
        /// exception also yields null.
        /// </summary>
        public FileStream GetPhotoStreamByUrl(string url)
        {

            try
            {
                lock (lockObj)
                {
                    string localname = UriToLocalname(url);

                    localname = System.IO.Path.Combine(imagedirectory, localname);

                    using (IsolatedStorageFile isolatedFile = IsolatedStorageFile.GetUserStoreForApplication())
                    {

                        if (isolatedFile.FileExists(localname))
                        {
                            return isolatedFile.OpenFile(localname, FileMode.Open, FileAccess.Read);

                        }
                        else
                        {
                            this.AddRequest(url);

                            return null;
                        }
                    }
                }
               
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// bmp is always a new BitmapImage. True means it was filled from the cache; on a miss a
        /// cache-only download is queued and false comes back with an empty bitmap. Exceptions
        /// return the flag as it stood.
        /// </summary>
        public bool GetPhotoByUrl(string url,out BitmapImage bmp)
        {
            bmp = new BitmapImage();
            bool isLoaded = false;
            try
            {
                string localname = UriToLocalname(url);

                localname = System.IO.Path.Combine(imagedirectory, localname);

                using (IsolatedStorageFile isolatedFile = IsolatedStorageFile.GetUserStoreForApplication())
                {

                    if (isolatedFile.FileExists(localname))
                    {
                        using (IsolatedStorageFileStream fileStream = isolatedFile.OpenFile(localname, FileMode.Open, FileAccess.Read))
                        {

                            bmp.SetSource(fileStream);
                            fileStream.Close();
                        

                        }

                        isLoaded = true;
                    }
                    else
                    {
                        this.AddRequest(url);

                        isLoaded = false;
                      }

                    return isLoaded;
                }

            }
            catch (Exception ex)
            {
                return isLoaded;
            }

        }

        /// <summary>
        /// Re-encodes bmp as a quality-100 JPEG into the cache file for imageUri, replacing any
        /// existing file. URLs containing ".png" after position 0 are never stored, so they are
        /// downloaded again on every request. After each save the count is checked, and the whole
        /// cache is purged once it passes ConstData.TEMPIMAGENUM.
        /// </summary>
        public void SaveImage(string imageUri, BitmapImage bmp)
        {
            try
            {
                int index = imageUri.LastIndexOf(".png");
                if (index > 0)
                {
                    return;
                }

                string localname = UriToLocalname(imageUri);
                using (IsolatedStorageFile isolatedFile = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    if (!isolatedFile.DirectoryExists(imagedirectory))
                    {
                        isolatedFile.CreateDirectory(imagedirectory);

                    }
                    // This checks the bare name at the store root, before it is joined with the
                    // cache folder below.
                    if (isolatedFile.FileExists(localname))
                    {
                        isolatedFile.DeleteFile(localname);

                    }

                    localname = System.IO.Path.Combine(imagedirectory, localname);

                    if (isolatedFile.FileExists(localname))
                    {
                        isolatedFile.DeleteFile(localname);

                    }

                    IsolatedStorageFileStream fileStream = isolatedFile.CreateFile(localname);

                    try
                    {
                        WriteableBitmap wb = new WriteableBitmap(bmp);

                        // Orientation 0, quality 100, pixel size unchanged.
                        wb.SaveJpeg(fileStream, wb.PixelWidth, wb.PixelHeight, 0, 100);
                    }
                    catch
                    {
                        fileStream.Close();
                        isolatedFile.DeleteFile(localname);
                        // Rethrowing skips the count increment; the outer catch then discards the
                        // exception.
                        throw;
                    }
                    fileStream.Close();
                    imageNum++;
                    

                }
                
                if (imageNum > ConstData.TEMPIMAGENUM)
                {
                    DeleteAllTmpimg();
                }
               
                
            }
            catch (Exception ex)
            {
               

            }

           

        }

        /// <summary>
        /// Copies a cached image into the picture library under a name made of the current date and
        /// time parts without zero padding, so 09:05:03 contributes _9_5_3. Returns
        /// SaveFailNotExists when the image is not cached, SaveFailCanntSave on any exception and
        /// SaveSuccess otherwise. Because it creates UI elements, it must run on the UI thread.
        /// </summary>
        public  static SavePhotoEnum SavePhotoToPhone(string imageUri, string fromName)
        {
            DateTime dateTime = DateTime.Now;

            string localname = UriToLocalname(imageUri);
            localname = System.IO.Path.Combine(imagedirectory, localname);
            // Inserts before the ".jpg" that UriToLocalname always appends, so abc.jpg becomes
            // abcwatermark.jpg.
            string watermarkName = localname.Insert(localname.Length - 4, "watermark");
            
            using (IsolatedStorageFile appStorage = IsolatedStorageFile.GetUserStoreForApplication())
            {

                if (appStorage.FileExists(localname))
                {
                    try
                    {
                        using (IsolatedStorageFileStream sourceFile = appStorage.OpenFile(localname, FileMode.Open, FileAccess.Read))
                        {
                            
                            

                            
                            string name = string.Format("belrenor_{0}_{1}_{2}_{3}_{4}_{5}.jpg", dateTime.Year, dateTime.Month, dateTime.Day,dateTime.Hour,dateTime.Minute,dateTime.Second);

                            // Only images from someone other than the logged-in user get the
                            // watermark; the user's own are saved from the original bytes.
                            if (fromName != ((App)Application.Current).login.data.DISPLAY_NAME)
                            {
                                using IsolatedStorageFileStream targetFile = appStorage.CreateFile(watermarkName);
                                BitmapImage bmp = new BitmapImage();  
                                bmp.SetSource(sourceFile);
                                Image img = new Image();
                                img.Source = bmp;
                                img.Width = bmp.PixelWidth;
                                img.Height = bmp.PixelHeight;

                                Image iconImg = new Image();
                                iconImg.Source = new BitmapImage(new Uri("/Images/watermarkicon.png", UriKind.RelativeOrAbsolute));
                                iconImg.Stretch = Stretch.None;
                                iconImg.Height = 26;
                                iconImg.Width = 26;
                                iconImg.Margin = new Thickness(10, 0, 0, 0);
                                
                                TextBlock textBlock = new TextBlock();
                                textBlock.Text = "@"+ fromName;
                                textBlock.FontSize = 16;
                                textBlock.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
                                textBlock.Foreground = new SolidColorBrush(Colors.White);
                                textBlock.Margin = new Thickness(40,7,0,0);

                                StackPanel detail = new StackPanel();
                                detail.Margin = new Thickness(0, img.Height - 35, 0, 0);
                                detail.Height = 30;
                                detail.Orientation = Orientation.Horizontal;
                                detail.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
                                detail.Children.Add(iconImg);
                                detail.Children.Add(textBlock);

                                StackPanel watermarkPanel = new StackPanel();
                                watermarkPanel.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
                                watermarkPanel.Height = img.Height;
                                watermarkPanel.Children.Add(img);
                                watermarkPanel.Children.Add(detail);
                                
                                // Renders the panel holding the photo and the icon with
                                // "@fromName" into a bitmap, then encodes it at the photo's pixel
                                // size.
                                WriteableBitmap writeBmp = new WriteableBitmap(watermarkPanel, null);
                                writeBmp.SaveJpeg(targetFile, bmp.PixelWidth, bmp.PixelHeight, 0, 100);
                                sourceFile.Close();
                                // The watermark file is closed here so it can be reopened for
                                // reading below; the using declaration alone would close it only
                                // at the end of the block.
                                targetFile.Close();

                                using (IsolatedStorageFileStream fileStreamTemp = appStorage.OpenFile(watermarkName, FileMode.Open, FileAccess.Read))
                                {
                                    MediaLibrary library = new MediaLibrary();
                                    library.SavePicture(name, fileStreamTemp);
                                    fileStreamTemp.Close();
                                } 
                            }
                            else
                            {
                                MediaLibrary library = new MediaLibrary();
                                library.SavePicture(name, sourceFile);
                                sourceFile.Close();
                            }  
                        }
                    }
                    catch (Exception ex)
                    {
                        return SavePhotoEnum.SaveFailCanntSave;                        
                    }
                   
                }
                else
                {
                    return SavePhotoEnum.SaveFailNotExists;
                }
                                
            }
            return SavePhotoEnum.SaveSuccess;
        }	
					

        /// <summary>
        /// Resets the save count and, on a thread-pool thread, deletes every file in the cache
        /// folder and then the folder; it returns before the deletion finishes and ignores errors.
        /// </summary>
        public void DeleteAllTmpimg()
        {
            ThreadPool.QueueUserWorkItem((object obj) =>
            {
                imageNum = 0;
                try
                {
                    using (IsolatedStorageFile isolatedFile = IsolatedStorageFile.GetUserStoreForApplication())
                    {

                        if (isolatedFile.DirectoryExists(imagedirectory))
                        {
                            string[] dirFiles = isolatedFile.GetFileNames(imagedirectory + "/*");


                            for (int i = 0; i < dirFiles.Length; i++)
                            {
                                isolatedFile.DeleteFile(imagedirectory + "//" + dirFiles[i]);
                            }

                            isolatedFile.DeleteDirectory(imagedirectory);

                        }


                    }
                }
                catch (Exception ex)
                {
                }
                    
            });

        }

       

        /// <summary>
        /// Handles the end of each download. On success it clears the timeout bookkeeping, discards
        /// results whose id is older than every queued id, and otherwise decodes on the UI thread,
        /// caches, delivers and removes the package. On an error it removes the package with that
        /// id, and a cancellation changes nothing. After success or error the next head is served,
        /// and any exception empties the whole queue.
        /// </summary>
        private  void OnWebClientOpenReadCompleted(object sender, OpenReadCompletedEventArgs args)
        {

            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                timer.Stop();
            });
            try
            {

                if (!args.Cancelled && args.Error == null)
                {
                    failImgNum = 0;
                    failImageURL.Clear();
                    string completedId = args.UserState as string;

                    int nowReqId = int.Parse(completedId);
                    int minReqId = 0;
                    int pkgReqId = 0;
                    // With an empty queue minReqId stays 0, so the check below passes, no package
                    // matches and nothing else happens.
                    if (pkgs.Count > 0)
                    {
                        minReqId = int.Parse(pkgs[0].requestId);
                    }
                    
                    for (int i = 0; i <pkgs.Count; i++)
                    {
                        pkgReqId = int.Parse(pkgs[i].requestId);
                        if (minReqId > pkgReqId)
                        {
                            minReqId = pkgReqId;
                        }
                    }
                    // Results without a queued package are closed here; matched ones are closed
                    // after decoding.
                    if (!pkgs.Exists(p => p.requestId == completedId))
                        args.Result.Close();
                    // Example: queued ids 5, 6, 7 and a result for 3 give minimum 5, so it
                    // returns; a result for 5 is delivered and 6 is requested next.
                    if (nowReqId < minReqId)
                    {
                        return;
                    }

                    for (int i = 0; i < pkgs.Count; i++)
                    {
                        
                        int reqIdtemp = int.Parse(pkgs[i].requestId);
                        NetImagePkg imagePkg = pkgs[i];
                        if (completedId == imagePkg.requestId)
                        {
                            Deployment.Current.Dispatcher.BeginInvoke(() =>
                            {                              
                                BitmapImage bmi = new BitmapImage();
                                bmi.SetSource(args.Result);
                                SaveImage(imagePkg.imgUri, bmi);
                                if (imagePkg.img != null)
                                    imagePkg.img.Source = bmi;
                                else
                                {
                                    if (imagePkg.back != null)
                                        imagePkg.back.ProgressImgCallback(bmi, imagePkg.requestId);
                                }
                                args.Result.Close();

                                args.Result.Dispose();
                            });

                            
                            pkgs.Remove(imagePkg);
                            break;
                          
                        }
                    }
                    
                   
                    if (pkgs.Count > 0)
                    {
                        RestartRequest();
                    }
                }
                else
                {
                    if (args.Error != null)
                    {
                        
                        if (pkgs.Count > 0)
                        {
                            // RemoveAll drops every package carrying that id.
                            pkgs.RemoveAll(p => p.requestId == (string)args.UserState);
                            if (pkgs.Count > 0)
                            {
                                RestartRequest();
                            }
                        }
                    }
                }
            }

            catch (Exception e)
            {
                pkgs.Clear();
            }
        }

        /// <summary>
        /// Serves the queue head; each caller checks that pkgs is not empty first.
        /// </summary>
        void RestartRequest()
        {
            Request(pkgs[0]);
        }

        /// <summary>
        /// Single client for this instance's downloads; Request replaces it whenever it is idle.
        /// </summary>
        WebClient webClient = new WebClient();
        /// <summary>
        /// Cancels the download in progress and empties the queue; results arriving afterwards find
        /// no package and are discarded.
        /// </summary>
        public void ResetAllImageRequest()
        {
            if (webClient != null)
            {
                if (webClient.IsBusy)
                {
                    webClient.CancelAsync();
                }
            }
            pkgs.Clear();
        }
    }

    /// <summary>
    /// Per-request record: the id string used as WebClient user state, the URL, and where the
    /// bitmap goes, with img taking precedence over back.
    /// </summary>
    public class NetImagePkg
    {
        /// <summary>
        /// Decimal text of the static counter; compared as a string to match results and parsed
        /// back to an int to order them.
        /// </summary>
        public string requestId { get; set; }

        public Image img;

        public INetImgCallback back;

        public string imgUri { get; set; }

        public NetImagePkg()
        {

        }
    }
}
