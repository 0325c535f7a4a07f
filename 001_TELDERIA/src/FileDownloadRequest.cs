/*
 * Fetches a JSON list of downloadable files from a URL and reports the outcome through two events.
 * DoRequest starts an asynchronous HTTP call. Its callback, RequestFinished, deserializes the body
 * with the shared serializer, refreshes the thumbnail links of already saved files through
 * AreThumbsReady, and raises Finished when the list looks complete. Errors and incomplete answers
 * go to HandleFiledRequest, which schedules DoRequest again with a growing delay. Once the retries
 * are used up, CallFailed raises Failed at most once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization.Json;
using TELDERIA;
using static TELDERIA.Data.AppStatistics;
using TELDERIA.Server.FilesTeldeRia;

class FileDownloadRequest
{
    /// <summary>
    /// Number of delayed retries allowed before Failed is raised.
    /// </summary>
    private const int sRetryCount = 3;
    private static DataContractJsonSerializer sSerializer;

    private HttpWebRequest mRequest;
    /// <summary>
    /// Counts scheduled retries and is never reset, so the limit spans the whole life of this
    /// object.
    /// </summary>
    private int mRetryCount;
    private String mUrl;
    private bool mFailedFired;
    public readonly Object mStateObj;
    
    static FileDownloadRequest()
    {
        sSerializer = new DataContractJsonSerializer(typeof(FileDownloadJsonResponse), 
                                                       new Type[] { typeof(FileDownloadJsonResponse.Item) });
    }

    public FileDownloadRequest(String url, Object state)
    {
        Flurry.FileTransferLinkRecieved();
        mUrl = url;
        mStateObj = state;
    }



    public event EventHandler<DataEventArgs<FileDownloadJsonResponse>> Finished;
    public event EventHandler<EventArgs> Failed;

    public void DoRequest()
    {
        // The tick suffix gives each attempt a distinct URL, and the "&" form expects mUrl to
        // already carry a query string.
        mRequest = HttpWebRequest.CreateHttp(mUrl + "&tick=" + DateTime.Now.Ticks.ToString());
        mRequest.BeginGetResponse(RequestFinished, this);
    }

    private void RequestFinished(IAsyncResult ar)
    {
        bool bFail = true;
        try
        {
            FileDownloadJsonResponse resp = null;
            // здесь возможны эксепшоны если не удался запрос
            using (WebResponse resposne = mRequest.EndGetResponse(ar))
            {
                if ((resposne as HttpWebResponse).StatusCode == HttpStatusCode.OK)
                {
                    MemoryStream strm = new MemoryStream();
                    using (Stream stream = resposne.GetResponseStream())
                    {
                        stream.CopyTo(strm);
                    }
                    // Rewinding is needed because after the copy the position sits at the end of
                    // the buffer, where the serializer would find nothing to read.
                    strm.Position = 0;
                    resp = sSerializer.ReadObject(strm) as FileDownloadJsonResponse;
                    foreach (var item in resp.FileList)
                    {
                        // Each item is tagged with the list request URL rather than a per-file
                        // link.
                        item.Url = mUrl;
                    }
                }
            }

            bool thumbsReady = AreThumbsReady(resp);
            
            // если сервер перестал отдавать нам корректный ответ - попробуем сделать запрос еще раз
            if (!(resp.FileList.Length <= 1 && !thumbsReady) || resp.FileList.Any( item => !item.IsPreviewable) )
            {
                // Reached when the list has more than one file, when every file has both thumbnail
                // links, or when any file is not previewable. A single previewable file without
                // thumbnails falls through to a retry, while an empty list counts as ready and
                // lands here.
                var handler = Finished;
                if (handler != null)
                {
                    handler(this, new DataEventArgs<FileDownloadJsonResponse>(resp));
                }
                bFail = false;
            }

            // если что-то пошло не так и не случилось эксепшонов - попробуем сделать запрос еще раз
            if (bFail)
            {
                HandleFiledRequest();
            }
        }
        //Web Exception, необходимо проверять на ошибки
        catch (WebException ex)
        {
            // A canceled request is restarted at once without using up a retry.
            if (ex.Status == WebExceptionStatus.RequestCanceled)// запрос отменен - сделаем запрос еще раз
            {
                DoRequest();
            }
            else if(ex.Response != null && (ex.Response as HttpWebResponse).StatusCode == HttpStatusCode.NotFound)//результат 404 - пробуем еще раз
            {
                HandleFiledRequest();
            }
            else
            {
                HandleFiledRequest();
            }
        }
        //Другие эксепшены
        catch (Exception)
        {
            HandleFiledRequest();
        }
    }

    private void HandleFiledRequest()
    {
        if (mRetryCount == sRetryCount)
        {
            CallFailed();
            return;
        }
        else
        {
            ++mRetryCount;
            // The delay grows linearly: 10, 20 and 30 seconds for the first, second and third
            // retry.
            int delay = mRetryCount * 10 * 1000;
            Scheduler.Instance.Schedule(delay, DoRequest, null);
        }
    }

    private void CallFailed()
    {
        // This guard keeps Failed to at most one firing per object.
        if (mFailedFired)
        {
            return;
        }
        var handler = Failed;
        if (handler != null)
        {
            handler(this, EventArgs.Empty);
        }
        mFailedFired = true;
    }

    private bool AreThumbsReady(FileDownloadJsonResponse resp)
    {
        // обновляем ссылки на превью у сохраненных файлов и проверяем, что у всех файлов ответа есть превью
        var downloadedInf = FileTransferCellViewModel.FindItemsByUrl(mUrl);
        var filesIntersection = from info in downloadedInf
                                join remoteFile in resp.FileList
                                    on info.FileName equals remoteFile.FileName
                                select new { LocalFile = info, RemoteFile = remoteFile };
        foreach (var fi in filesIntersection)
        {
            // A saved file's Url is switched to the remote thumbnail link only when both of the
            // remote file's thumbnail fields are nonblank.
            if (!String.IsNullOrWhiteSpace(fi.RemoteFile.FixedThumbUrl) && !String.IsNullOrWhiteSpace(fi.RemoteFile.ThumbUrl))
            {
                fi.LocalFile.Url = fi.RemoteFile.ThumbUrl;
            }
        }
        // Returns true only when every remote file has both thumbnail links, so an empty list
        // yields true.
        return !resp.FileList.Any(a => String.IsNullOrWhiteSpace(a.FixedThumbUrl) || String.IsNullOrWhiteSpace(a.ThumbUrl));
    }
}
