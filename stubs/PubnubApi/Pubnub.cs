// Stand-in for PubnubApi: subscribes by long-polling the realtime channel at PUBNUB_ORIGIN.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PubnubApi
{
    public enum PNReconnectionPolicy { EXPONENTIAL }

    public enum PNStatusCategory
    {
        PNUnknownCategory, PNConnectedCategory, PNReconnectedCategory, PNDisconnectedCategory,
        PNUnexpectedDisconnectCategory, PNNetworkIssuesCategory
    }

    public class PNConfiguration
    {
        public string SubscribeKey { get; set; }
        public string Uuid { get; set; }
        public PNReconnectionPolicy ReconnectionPolicy { get; set; }
    }

    public class PNMessageResult<T>
    {
        public T Message { get; set; }
    }

    public class PNPresenceEventResult
    {
    }

    public class PNStatus
    {
        public PNStatusCategory Category { get; set; }
    }

    public abstract class SubscribeCallback
    {
        public abstract void Message(Pubnub pubnub, PNMessageResult<object> message);
        public abstract void Presence(Pubnub pubnub, PNPresenceEventResult presence);
        public abstract void Status(Pubnub pubnub, PNStatus status);
    }

    public class SubscribeCallbackExt : SubscribeCallback
    {
        readonly Action<Pubnub, PNMessageResult<object>> message;
        readonly Action<Pubnub, PNPresenceEventResult> presence;
        readonly Action<Pubnub, PNStatus> status;

        public SubscribeCallbackExt(Action<Pubnub, PNMessageResult<object>> messageCallback,
            Action<Pubnub, PNPresenceEventResult> presenceCallback, Action<Pubnub, PNStatus> statusCallback)
        {
            message = messageCallback;
            presence = presenceCallback;
            status = statusCallback;
        }

        public override void Message(Pubnub pubnub, PNMessageResult<object> m) => message?.Invoke(pubnub, m);
        public override void Presence(Pubnub pubnub, PNPresenceEventResult p) => presence?.Invoke(pubnub, p);
        public override void Status(Pubnub pubnub, PNStatus s) => status?.Invoke(pubnub, s);
    }

    public class NewtonsoftJsonDotNet
    {
        public T DeserializeToObject<T>(string jsonString) => JsonConvert.DeserializeObject<T>(jsonString);
    }

    public class SubscribeOperation<T>
    {
        readonly Pubnub pubnub;
        string[] channels = new string[0];

        internal SubscribeOperation(Pubnub pubnub)
        {
            this.pubnub = pubnub;
        }

        public SubscribeOperation<T> Channels(string[] channels)
        {
            this.channels = channels ?? new string[0];
            return this;
        }

        public void Execute() => pubnub.Start(channels);
    }

    public class Pubnub
    {
        static readonly HttpClient Http = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };
        readonly List<SubscribeCallback> listeners = new List<SubscribeCallback>();
        readonly HashSet<string> channels = new HashSet<string>();
        readonly object gate = new object();
        CancellationTokenSource cts = new CancellationTokenSource();

        /// <summary>
        /// The configuration is dropped, so its subscribe key, UUID and reconnection policy change
        /// nothing here. The real Pubnub subscribes with that key and UUID, while this stub only
        /// uses the PUBNUB_ORIGIN variable read in Start.
        /// </summary>
        public Pubnub(PNConfiguration config)
        {
        }

        public NewtonsoftJsonDotNet JsonPluggableLibrary { get; } = new NewtonsoftJsonDotNet();

        public bool AddListener(SubscribeCallback listener)
        {
            lock (gate)
                listeners.Add(listener);
            return true;
        }

        public SubscribeOperation<T> Subscribe<T>() => new SubscribeOperation<T>(this);

        public bool Disconnect<T>()
        {
            lock (gate)
            {
                cts.Cancel();
                channels.Clear();
            }
            return true;
        }

        internal void Start(string[] names)
        {
            var origin = (Environment.GetEnvironmentVariable("PUBNUB_ORIGIN") ?? "http://127.0.0.1:5080").TrimEnd('/');
            lock (gate)
            {
                if (cts.IsCancellationRequested)
                    cts = new CancellationTokenSource();
                var token = cts.Token;
                // Each newly added channel gets a long-poll loop of its own, whereas the real
                // client carries all subscribed channels on one subscribe request. As a result,
                // listeners here receive a connected status from each channel.
                foreach (var name in names)
                    if (channels.Add(name))
                        Task.Run(() => Poll(origin, name, token));
            }
        }

        async Task Poll(string origin, string channel, CancellationToken ct)
        {
            long? since = null;
            bool? connected = null;
            var ever = false;
            var failures = 0;
            while (!ct.IsCancellationRequested)
            {
                try
                {
                    var url = origin + "/realtime/subscribe/" + Uri.EscapeDataString(channel) + (since == null ? "" : "?since=" + since);
                    using (var response = await Http.GetAsync(url, ct).ConfigureAwait(false))
                    {
                        response.EnsureSuccessStatusCode();
                        var body = JObject.Parse(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
                        if (connected != true)
                            Notify(ct, l => l.Status(this, new PNStatus
                            {
                                Category = ever ? PNStatusCategory.PNReconnectedCategory : PNStatusCategory.PNConnectedCategory
                            }));
                        connected = ever = true;
                        failures = 0;
                        since = (long)body["next"];
                        foreach (var m in (JArray)body["messages"])
                            Notify(ct, l => l.Message(this, new PNMessageResult<object> { Message = m }));
                    }
                }
                catch (Exception) when (ct.IsCancellationRequested)
                {
                    break;
                }
                catch (Exception)
                {
                    if (connected != false)
                        Notify(ct, l => l.Status(this, new PNStatus { Category = PNStatusCategory.PNNetworkIssuesCategory }));
                    connected = false;
                    try
                    {
                        // The wait ignores the configured reconnection policy. It is 500 ms
                        // shifted left by the failure count capped at 4, so successive failures
                        // wait 500, 1000, 2000, 4000 ms and then 8000 ms every time, until a
                        // success resets the count.
                        await Task.Delay(Math.Min(500 << Math.Min(failures++, 4), 8000), ct).ConfigureAwait(false);
                    }
                    catch (OperationCanceledException)
                    {
                        break;
                    }
                }
            }
        }

        void Notify(CancellationToken ct, Action<SubscribeCallback> call)
        {
            lock (gate)
            {
                foreach (var listener in listeners.ToArray())
                {
                    if (ct.IsCancellationRequested)
                        return;
                    try
                    {
                        call(listener);
                    }
                    catch (Exception e)
                    {
                        Console.Error.WriteLine("[PubNub] listener error: " + e.Message);
                    }
                }
            }
        }
    }
}
