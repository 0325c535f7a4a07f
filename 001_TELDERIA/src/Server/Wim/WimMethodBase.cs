// The request/response pipeline every WIM method class derives from.
using System;
using System.IO;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading;
using ICSharpCode.SharpZipLib.GZip;

namespace TELDERIA.Server.Wim
{
    public partial class WimProfile
    {
        /// <summary>
        /// Carries one request through the asynchronous callbacks as their AsyncState; Method, Url,
        /// Data and Tag are also what a canceled request is sent again with.
        /// </summary>
        internal class RequestState
        {
            public HttpWebRequest Request;
            public object Tag;
            public string Method;
            public string Url;
            public string Data;
        }

        internal abstract partial class WimMethodBase<TResponse> where TResponse : WimResponseBase
        {
            /// <summary>
            /// The serializer reads the whole reply envelope, WimGenericResponse&lt;TResponse&gt;;
            /// only its Response member reaches the handlers.
            /// </summary>
            protected readonly DataContractJsonSerializer m_Serializer =
                __карта_хэшей_перечислений.получить_сериализатор(typeof(WimGenericResponse<TResponse>));

            /// <summary>
            /// Tick count of the last response.
            /// </summary>
            protected int bzm;

            protected WimMethodBase(WimProfile owner)
            {
                Owner = owner;
            }

            public WimProfile Owner { get; private set; }

            public TResponse LastResponse { get; set; }

            /// <summary>
            /// Set in Invoke and cleared in OnComplete or Reset; a canceled request that is sent
            /// again stays busy, because OnComplete is not reached in between.
            /// </summary>
            public bool IsBusy { get; private set; }

            public event EventHandler<DataEventArgs<TResponse>> ResponseReceived;

            public event EventHandler Complete;

            protected void InvokeGet(string url, object tag)
            {
                Invoke(new RequestState { Method = "GET", Url = url, Tag = tag });
            }

            protected void InvokePost(string url, string data, object tag)
            {
                Invoke(new RequestState { Method = "POST", Url = url, Data = data, Tag = tag });
            }

            private void Invoke(RequestState state)
            {
                IsBusy = true;
                state.Request = WebRequest.CreateHttp(state.Url);
                state.Request.Method = state.Method;
                // Subclasses set headers such as ContentType here, before any request stream is
                // opened.
                OnBeforeRequest(state.Request);
                // The list lets a reset or a new session drop the request: its response is then taken as canceled.
                lock (Owner.InternalSync)
                    Owner.bup.Add(state.Request);
                // A GET (no Data) asks for the response at once; a POST first writes Data as UTF-8
                // into the request stream, then asks for the response from inside that callback.
                if (state.Data == null)
                {
                    state.Request.BeginGetResponse(OnGetResponseComplete, state);
                    return;
                }
                state.Request.BeginGetRequestStream(ar =>
                {
                    try
                    {
                        byte[] body = Encoding.UTF8.GetBytes(state.Data);
                        using (Stream stream = state.Request.EndGetRequestStream(ar))
                            stream.Write(body, 0, body.Length);
                    }
                    catch (Exception)
                    {
                        // The failure surfaces in EndGetResponse, which OnGetResponseComplete handles.
                    }
                    // Reached even when the write threw, so a failed write still ends in
                    // OnGetResponseComplete.
                    state.Request.BeginGetResponse(OnGetResponseComplete, state);
                }, state);
            }

            protected virtual void OnBeforeRequest(HttpWebRequest request)
            {
            }

            protected virtual void OnGetResponseComplete(IAsyncResult ar)
            {
                RequestState state = (RequestState)ar.AsyncState;
                // Stamped before parsing, so it marks every reply, including failed and canceled
                // ones.
                bzm = Environment.TickCount;
                bool canceled;
                // Remove returns false when the request has already left the list, which marks
                // this response as canceled.
                lock (Owner.InternalSync)
                    canceled = !Owner.bup.Remove(state.Request);

                OnBeforeParse();

                WimGenericResponse<TResponse> response = null;
                try
                {
                    using (WebResponse webResponse = state.Request.EndGetResponse(ar))
                    {
                        string contentEncoding = webResponse.Headers[HttpRequestHeader.ContentEncoding];
                        // The header is searched case-insensitively anywhere in its value, so
                        // "gzip" and "x-gzip" both switch the body through GZipInputStream.
                        bool isGZip = contentEncoding != null && contentEncoding.IndexOf("gzip", StringComparison.InvariantCultureIgnoreCase) >= 0;
                        using (Stream st = webResponse.GetResponseStream())
                        {
                            string data = new StreamReader(isGZip ? new GZipInputStream(st) : st).ReadToEnd();
                            // The text is re-encoded as UTF-8 bytes because the serializer reads
                            // from a stream.
                            response = (WimGenericResponse<TResponse>)m_Serializer.ReadObject(new MemoryStream(Encoding.UTF8.GetBytes(data)));
                        }
                    }
                }
                catch (WebException ex)
                {
                    // A client-side abort counts as canceled even when the request was still
                    // listed.
                    if (ex.Status == WebExceptionStatus.RequestCanceled)
                        canceled = true;
                }
                catch (ThreadAbortException)
                {
                }
                catch (Exception)
                {
                }

                // Parsed and canceled goes to OnCanceled and skips OnComplete; parsed with status
                // 200 goes to OnResponseReceived, any other status to OnError; nothing parsed and
                // not canceled goes straight to OnComplete with no handler called.
                if (response != null && response.Response != null)
                {
                    // Copying the caller's tag onto the reply lets handlers tell which call it
                    // answers, e.g. the number being attached.
                    response.Response.Tag = state.Tag;
                    if (canceled)
                    {
                        OnCanceled(response.Response);
                        return;
                    }
                    // This statusCode is the one inside the JSON envelope, not the HTTP status.
                    if (response.Response.statusCode == 200)
                        OnResponseReceived(response.Response);
                    else
                        OnError(response.Response);
                }
                else if (canceled)
                {
                    // A canceled request with nothing parsed is sent again with the same method, URL, data and tag.
                    if (state.Method == "POST")
                        InvokePost(state.Url, state.Data, state.Tag);
                    else
                        InvokeGet(state.Url, state.Tag);
                    return;
                }

                // OnComplete follows OnResponseReceived, so Complete handlers already see
                // LastResponse set.
                OnComplete();
            }

            protected virtual void OnBeforeParse()
            {
            }

            /// <summary>
            /// Overrides call the base to keep LastResponse and the event; the event's sender is
            /// the owning profile, not this method object.
            /// </summary>
            protected virtual void OnResponseReceived(TResponse response)
            {
                LastResponse = response;
                EventHandler<DataEventArgs<TResponse>> eh = ResponseReceived;
                if (eh != null)
                    eh(Owner, new DataEventArgs<TResponse>(response));
            }

            protected virtual void OnError(TResponse response)
            {
            }

            protected virtual void OnCanceled(TResponse response)
            {
            }

            protected virtual void OnComplete()
            {
                IsBusy = false;
                EventHandler eh = Complete;
                if (eh != null)
                    eh(Owner, EventArgs.Empty);
            }

            /// <summary>
            /// A request in flight is not removed from the owner's list here, so its reply still
            /// arrives through OnGetResponseComplete after the reset.
            /// </summary>
            public virtual void Reset()
            {
                IsBusy = false;
                LastResponse = null;
            }
        }
    }
}
