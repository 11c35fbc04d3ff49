// Stand-in for the CoreTweet library, which is not served here, with only the members MainWindow
// calls. The Twitter user stream can't be had, so this is a plain stand-in: UserAsObservable opens
// the address in StreamAddress.User with no OAuth signing (the tokens are not used) and turns each
// JSON line that holds a tweet into a StatusMessage.
using System;
using System.IO;
using System.Net;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading;

using CoreTweet.Core;
using CoreTweet.Streaming;

namespace CoreTweet
{
    public class Tokens
    {
        public StreamingApi Streaming { get; } = new StreamingApi();

        public static Tokens Create(string consumerKey, string consumerSecret, string accessToken, string accessSecret)
        {
            return new Tokens();
        }
    }

    [DataContract]
    public class Status
    {
        [DataMember(Name = "id")]
        public long Id { get; set; }

        [DataMember(Name = "text")]
        public string Text { get; set; }

        [DataMember(Name = "source")]
        public string Source { get; set; }

        [DataMember(Name = "user")]
        public User User { get; set; }
    }

    [DataContract]
    public class User
    {
        [DataMember(Name = "screen_name")]
        public string ScreenName { get; set; }

        [DataMember(Name = "profile_image_url")]
        public string ProfileImageUrl { get; set; }
    }
}

namespace CoreTweet.Core
{
    public static class StreamAddress
    {
        public static string User = "https://userstream.twitter.com/1.1/user.json";
    }
}

namespace CoreTweet.Streaming
{
    public class StreamingMessage
    {
    }

    public class StatusMessage : StreamingMessage
    {
        public Status Status { get; set; }
    }

    public class StreamingApi
    {
        public IObservable<StreamingMessage> UserAsObservable()
        {
            return new UserStream();
        }
    }

    /// <summary>
    /// Each subscription opens the stream, throwing there if it can't be opened, then reads it on
    /// a background thread until the stream ends or the subscription is disposed.
    /// </summary>
    internal class UserStream : IObservable<StreamingMessage>
    {
        public IDisposable Subscribe(IObserver<StreamingMessage> observer)
        {
            var response = WebRequest.Create(StreamAddress.User).GetResponse();
            var subscription = new Subscription(response);
            var thread = new Thread(() => Read(response, observer, subscription));
            thread.IsBackground = true;
            thread.Start();
            return subscription;
        }

        private static void Read(WebResponse response, IObserver<StreamingMessage> observer, Subscription subscription)
        {
            var serializer = new DataContractJsonSerializer(typeof(Status));
            try
            {
                var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8);
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (line.Trim().Length == 0)
                    {
                        continue;
                    }
                    Status status;
                    try
                    {
                        status = (Status)serializer.ReadObject(new MemoryStream(Encoding.UTF8.GetBytes(line)));
                    }
                    catch (SerializationException)
                    {
                        continue;
                    }
                    if (status.Text != null && status.User != null && !subscription.disposed)
                    {
                        observer.OnNext(new StatusMessage { Status = status });
                    }
                }
            }
            catch (Exception ex) when (ex is IOException || ex is WebException || ex is ObjectDisposedException)
            {
                // A stream that breaks or is closed by Dispose ends like one that ends.
            }
            if (!subscription.disposed)
            {
                observer.OnCompleted();
            }
        }

        private class Subscription : IDisposable
        {
            private readonly WebResponse response;
            internal volatile bool disposed;

            internal Subscription(WebResponse response)
            {
                this.response = response;
            }

            public void Dispose()
            {
                disposed = true;
                response.Close();
            }
        }
    }
}
