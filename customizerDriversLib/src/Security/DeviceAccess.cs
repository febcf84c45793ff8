/*
 * Holds one device's elevated-access state and runs the exchange that earns it. AccessDeviceTask,
 * queued like other device tasks, calls Elevate only when the asked level is not already held.
 * Elevate runs two DeviceTasks in turn, the level request and then the keyed challenge, and stores
 * the granted level, token and expiry under _lock. GetAuthentication and IsAuthenticated read that
 * state for later commands, judging expiry by the scheduler's clock. Any connection response other
 * than Informational clears the state, and a failed exchange leaves a failed mark until the next
 * drop or grant.
 */
using customizerDriversLib.Buffer;
using customizerDriversLib.Entry;
using customizerDriversLib.Entry.Commands;
using customizerDriversLib.Protocol.Responses;
using customizerDriversLib.Protocol.Responses.Connections;
using customizerDriversLib.Tasks;
using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;
using TS200Security;

namespace customizerDriversLib.Security
{
    /// <summary>
    /// Elevated access to one device: asks for a level (208), answers the device's seed with the key the
    /// algorithm makes from it and the password (209), and keeps the token the device grants for the
    /// commands that follow. A new connection drops the token.
    /// </summary>
    public class DeviceAccess : ISecurityAccess
    {
        /// <summary>
        /// Turns the seed from the request reply and the password into the key sent with the
        /// challenge.
        /// </summary>
        private readonly IKeyAlgorithm _algorithm;
        private readonly DeviceConfig _config;
        private readonly IScheduler _scheduler;
        private readonly object _lock = new object();

        /// <summary>
        /// Null while nothing is granted; set and cleared together with _token.
        /// </summary>
        private int? _grantedLevel;
        private byte[]? _token;
        /// <summary>
        /// Null means the grant does not expire.
        /// </summary>
        private DateTimeOffset? _expires;
        /// <summary>
        /// Set by Fail and cleared by Drop or a grant; it alone makes GetAuthentication return
        /// false.
        /// </summary>
        private bool _failed;

        public DeviceAccess(IObservable<IResponse> responses, IObservable<IDeviceInfo> infos, IKeyAlgorithm algorithm,
            DeviceConfig config, IScheduler scheduler)
        {
            _algorithm = algorithm;
            _config = config;
            _scheduler = scheduler;

            // Every connection status except Informational (attach, detach, lost comms, timeout
            // and the rest) clears the grant and the failed mark through Drop.
            responses.OfType<IConnectionResp>()
                .Where(r => r.ConnectionStatus != ConnectionStatusType.Informational)
                .Subscribe(_ => Drop());
        }

        /// <summary>
        /// A task that obtains the access level, or does nothing when none is asked for or it is already granted.
        /// </summary>
        public IDeviceTask AccessTask(int password, int? accessLevel, IBuffer buffer, CancellationToken cancel,
            IProgress<DeviceTaskProgress>? progress, IObservable<IResponse> responses)
        {
            // The task sends nothing until Start is subscribed, and its exchange waits on the
            // responses given here.
            return new AccessDeviceTask(this, password, accessLevel, buffer, cancel, progress, responses);
        }

        public bool GetAuthentication(out ISecurityToken token)
        {
            lock (_lock)
            {
                if (_grantedLevel.HasValue && !Expired())
                {
                    token = new AccessToken(_token!);
                    return true;
                }

                token = new NoSecurityToken();
                return !_failed;
            }
        }

        public bool IsAuthenticated(int accessLevel)
        {
            lock (_lock)
            {
                // A null _grantedLevel makes the lifted comparison false; e.g. with level 2
                // granted, asking for 1 or 2 gives true and asking for 3 gives false.
                return _grantedLevel >= accessLevel && !Expired();
            }
        }

        /// <summary>
        /// The grant counts as expired from the exact expiry instant on, with the time read from
        /// the injected scheduler.
        /// </summary>
        private bool Expired() => _expires.HasValue && _scheduler.Now >= _expires.Value;

        private void Drop()
        {
            lock (_lock)
            {
                _grantedLevel = null;
                _token = null;
                _expires = null;
                _failed = false;
            }
        }

        /// <summary>
        /// Returns the reply that ended the exchange: the request's reply when it was not a seed,
        /// otherwise the challenge's reply, granted or not.
        /// </summary>
        private async Task<IResponse?> Elevate(int password, int accessLevel, IBuffer buffer, CancellationToken cancel,
            IProgress<DeviceTaskProgress>? progress, IObservable<IResponse> responses, DeviceModeObservable mode)
        {
            var request = new DeviceTask(new ElevateAccessRequestCmd(accessLevel), buffer, cancel, progress, responses, mode, _config, _scheduler);
            var requestResp = await request.Start().ToTask();
            // A timeout, an error or any other reply type fails the exchange before the challenge
            // is sent.
            if (requestResp is not ElevateAccessRequestResp seed)
            {
                Fail();
                return requestResp;
            }

            var key = _algorithm.GenerateKey(seed.Data, password);
            var challenge = new DeviceTask(new ElevateAccessChallengeCmd(accessLevel, key), buffer, cancel, progress, responses, mode, _config, _scheduler);
            var challengeResp = await challenge.Start().ToTask();
            if (challengeResp is ElevateAccessChallengeResp granted)
            {
                lock (_lock)
                {
                    // The level stored is the one the grant reply names, not the accessLevel
                    // argument.
                    _grantedLevel = granted.Id;
                    _token = granted.Token;
                    // T is in seconds; zero or negative means no expiry, e.g. T = 300 sets the
                    // expiry to the scheduler's Now plus five minutes.
                    _expires = granted.T > 0 ? _scheduler.Now.AddSeconds(granted.T) : null;
                    _failed = false;
                }
            }
            else
            {
                Fail();
            }

            return challengeResp;
        }

        /// <summary>
        /// Unlike Drop, leaves _expires untouched and sets the failed mark, so GetAuthentication
        /// returns false until a drop or a later grant.
        /// </summary>
        private void Fail()
        {
            lock (_lock)
            {
                _grantedLevel = null;
                _token = null;
                _failed = true;
            }
        }

        /// <summary>
        /// Hands out the granted token bytes and reports that requests must carry them.
        /// </summary>
        private class AccessToken : ISecurityToken
        {
            private readonly byte[] _token;

            public AccessToken(byte[] token)
            {
                _token = token;
            }

            public bool IsRequired => true;

            public bool GetToken(out byte[]? token)
            {
                token = _token;
                return true;
            }
        }

        /// <summary>
        /// Wraps the exchange as a queueable task whose single result is kept in an AsyncSubject
        /// for GetObservable.
        /// </summary>
        private class AccessDeviceTask : IDeviceTask
        {
            private readonly DeviceAccess _access;
            private readonly int _password;
            private readonly int? _accessLevel;
            private readonly IBuffer _buffer;
            private readonly CancellationToken _cancel;
            private readonly IProgress<DeviceTaskProgress>? _progress;
            private readonly IObservable<IResponse> _responses;
            private readonly AsyncSubject<IResponse> _result = new AsyncSubject<IResponse>();

            public AccessDeviceTask(DeviceAccess access, int password, int? accessLevel, IBuffer buffer, CancellationToken cancel,
                IProgress<DeviceTaskProgress>? progress, IObservable<IResponse> responses)
            {
                _access = access;
                _password = password;
                _accessLevel = accessLevel;
                _buffer = buffer;
                _cancel = cancel;
                _progress = progress;
                _responses = responses;
            }

            public IObservable<IResponse> GetObservable() => _result;

            public IObservable<IResponse> Start()
            {
                // The Where drops the null result of a skipped exchange, so Start then completes
                // without a value, as GetObservable does.
                return Observable.FromAsync(async () =>
                {
                    IResponse? resp = null;
                    try
                    {
                        // No level asked for, or the level already held and unexpired: nothing is
                        // sent.
                        if (_accessLevel.HasValue && !_access.IsAuthenticated(_accessLevel.Value))
                        {
                            // The exchange runs in CBOR mode, which the queue has already asked for.
                            resp = await _access.Elevate(_password, _accessLevel.Value, _buffer, _cancel, _progress, _responses,
                                new DeviceModeObservable(DeviceMode.CBOR));
                        }
                    }
                    catch (Exception ex)
                    {
                        // The error reaches GetObservable subscribers through the subject and
                        // Start subscribers through the rethrow.
                        _result.OnError(ex);
                        throw;
                    }
                    if (resp != null)
                        _result.OnNext(resp);
                    _result.OnCompleted();
                    return resp;
                }, _access._scheduler).Where(r => r != null)!;
            }
        }
    }
}
