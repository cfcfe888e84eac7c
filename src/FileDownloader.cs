/*
 * Downloads an HTTP resource into a stream chosen by the caller, reporting progress through an
 * optional BackgroundWorker. The file-path overload only supplies a delegate that creates the
 * file. The main overload sends the request with a cookie container kept across calls, reads the
 * suggested name and length from the response headers, asks the delegate for the output stream and
 * copies the body in 8 KB chunks. Progress reports use the ID constants as the percentage
 * argument, so the handler can tell a total length from a running byte count.
 */
using System;
using System.Net;
using System.IO;
using System.ComponentModel;
using XSystem.Core;

namespace RenroVik {

    public delegate Stream GetOutputStreamDelegate(string fileName, long length);

    public class FileDownloader {

        /// <summary>
        /// Passed as the ReportProgress percentage; the user state is then the expected total in
        /// bytes, or -1 when unknown.
        /// </summary>
        public const int ID_CONTENT_LENGTH         = -1;
        /// <summary>
        /// Passed as the ReportProgress percentage; the user state is then the number of bytes
        /// written so far.
        /// </summary>
        public const int ID_TOTAL_DOWNLOADED_LENGTH = -2;
        public const string HttpUserAgent = "BC Agent/1.0 (compatible; SA 1.0; Windows NT 6.0; SLCC1; .NET CLR 2.0.50727;)";

        /// <summary>
        /// Created on first use and reused by later requests, so cookies set by one response are
        /// sent with the next.
        /// </summary>
        private CookieContainer httpCookie;

        public void ConnectAndDownloadURL(string siteURL, string filePath, BackgroundWorker bw) {
            // The delegate ignores the suggested name and length and always writes to filePath;
            // the success flag is not returned.
            ConnectAndDownloadURL(siteURL, delegate(string name, long length) {
                return File.Create(filePath);
            }, bw);
        }

        public bool ConnectAndDownloadURL(string siteURL,
                GetOutputStreamDelegate outputStreamGetter, BackgroundWorker bw) 
        {

            // Prepare web request objects
            HttpWebRequest webRequest = null;
            HttpWebResponse webResponse = null;
            if (httpCookie == null) {
                httpCookie = new CookieContainer();
            }
            webRequest = (HttpWebRequest)WebRequest.Create(siteURL);
            webRequest.CookieContainer = httpCookie;
            webRequest.AllowAutoRedirect = true;
            webRequest.UserAgent = HttpUserAgent;

            // Get output steam from delegate
            Stream outputStream = null;
            try {

                // Get a response
                webResponse = (HttpWebResponse)webRequest.GetResponse();
                if (webResponse.StatusCode == HttpStatusCode.OK) {

                    // Get new cookies
                    httpCookie = webRequest.CookieContainer;

                    // Get the response headers
                    WebHeaderCollection header = webResponse.Headers;

                    // Get the file name
                    string fileName = string.Empty;
                    string cd = header["Content-Disposition"];
                    if (!string.IsNullOrEmpty(cd)) {
                        string tFileNameID = "filename=";
                        // The search ignores case. Example: attachment; filename="a b.zip"; size=3
                        // yields a b.zip.
                        int tFileNameStartPosIndex = cd.IndexOf(tFileNameID, StringComparison.OrdinalIgnoreCase);
                        if (tFileNameStartPosIndex >= 0) {
                            // The name runs from "filename=" to the next parameter, without its
                            // quotes.
                            fileName = cd.Substring(tFileNameStartPosIndex + tFileNameID.Length).Split(';')[0].Trim().Trim(new char[] { '"' });
                        }
                    }

                    // Get the content length
                    long fileTotalByte = -1;
                    string contentLength = header["Content-Length"];
                    if (!string.IsNullOrEmpty(contentLength)) {
                        try {
                            // A non-numeric header is ignored and the length stays -1.
                            fileTotalByte = Convert.ToInt64(contentLength.Trim());
                        } catch (Exception) {
                        }
                    }

                    // Report download begin
                    if (bw != null) {
                        bw.ReportProgress(ID_CONTENT_LENGTH, fileTotalByte);
                    }

                    {
                        Stream httpResponseStream;

                        long startPos = 0;

                        // Prepare file
                        httpResponseStream = webResponse.GetResponseStream();
                        // The delegate is called only after a 200 response, so no output is
                        // created for other statuses; it gets an empty name when no header gave
                        // one.
                        outputStream = outputStreamGetter(fileName, fileTotalByte);
                        if (outputStream == null) {
                            throw new NullReferenceException("Null output stream received from delegate");
                        }

                        using (httpResponseStream) {

                            // Download begin
                            long downSize = startPos;
                            DateTime lastDisplayTime = DateTime.Now;
                            byte[] buffer = new byte[8192]; // 1024*8
                            int fillSize = 0;
                            bool anyUpdated = false;
                            while ((fillSize = httpResponseStream.Read(buffer, 0, buffer.Length)) > 0) {

                                // Download
                                anyUpdated = true;
                                outputStream.Write(buffer, 0, fillSize);
                                downSize += fillSize;

                                // Report percentage
                                if (bw != null) {
                                    if (bw.CancellationPending) {
                                        // Cancelling returns false without a final report; the
                                        // finally block still closes the streams.
                                        return false;
                                    }

                                    //时间监控，每500毫秒报告一次进度
                                    DateTime now = DateTime.Now;
                                    // Limits reports to one per 500 ms; anyUpdated records whether
                                    // bytes arrived since the last report.
                                    if ((now - lastDisplayTime).TotalMilliseconds >= 500) {
                                        lastDisplayTime = now;
                                        bw.ReportProgress(ID_TOTAL_DOWNLOADED_LENGTH, downSize);
                                        anyUpdated = false;
                                    }
                                }

                            }
                            // Sends the final byte count unless the last chunk was already
                            // reported, so the handler ends on the full total.
                            if (anyUpdated && bw != null) {
                                bw.ReportProgress(ID_TOTAL_DOWNLOADED_LENGTH, downSize);
                            }
                            // End downloading

                        }

                    }

                    // Success
                    return true;

                } else {
                    // A non-200 status that did not throw only shows a message and returns false.
                    CoreTools.ShowInfo("Re-downloading, status description: "
                            + webResponse.StatusDescription);
                    return false;
                }
            } finally {

                // Close
                if (outputStream != null) {
                    // Closes the delegate's stream on every exit path, including cancellation and
                    // exceptions, which still propagate to the caller.
                    outputStream.Close();
                }
                if (webResponse != null) {
                    webResponse.Close();
                }

            }
        }

    }

}
