using System;
using System.Collections.Generic;

namespace customizerDriversLib.Entry
{
    public class DeviceConfig
    {
        private int _replyTimeout;
        private int _writeTimeout;
        private int? _heartbeatTime;
        private int? _lossOfCommsTimeout;
        private List<int> _productIds;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="replyTimeout">Replay timeout in milliseconds</param>
        /// <param name="writeTimeout">Write timeout in milliseconds</param>
        public DeviceConfig(int replyTimeout, int writeTimeout)
        {
            var builder = new DeviceConfigBuilder()
                .Default()
                .SetReplyTimeout(replyTimeout)
                .SetWriteTimeout(writeTimeout);
            Init(builder);
        }

        internal DeviceConfig(DeviceConfigBuilder builder)
        {
            Init(builder);
        }

        private void Init(DeviceConfigBuilder builder)
        {
            _replyTimeout = builder.ReplyTimeout.Value;
            _writeTimeout = builder.WriteTimeout.Value;
            _heartbeatTime = builder.HeartbeatInterval;
            _lossOfCommsTimeout = builder.LossOfCommsTimeout;
            _productIds = builder.ProductIds;
        }

        /// <summary>
        /// The ReplyTimeout settng in milliseconds
        /// </summary>
        public int ReplyTimeout => _replyTimeout;

        /// <summary>
        /// The WriteTimeout setting milliseconds
        /// </summary>
        public int WriteTimeout => _writeTimeout;

        /// <summary>
        /// The length of heartbeat interval in milliseconds. A null value means heartbeat disabled.
        /// </summary>
        public int? HeartbeatTime => _heartbeatTime;

        /// <summary>
        /// If specified, there must be at least one less-than-normal interval in milliseconds. If not present in a given millisecond period, a synthetic event is generated. 
        /// </summary>
        public int? LossOfCommsTimeout => _lossOfCommsTimeout;

        /// <summary>
        /// A list of acceptable product IDs to match.
        /// </summary>
        public List<int> ProductIds => _productIds;

        public static DeviceConfig Default()
        {
            return new DeviceConfigBuilder().Default().Build();
        }

        public static DeviceConfig DebugDefault()
        {
            return new DeviceConfigBuilder().DebugDefault().Build();
        }
    }

    public class DeviceConfigBuilder
    {
        int? _replyTimeout;
        int? _writeTimeout;
        int? _heartbeatInterval;
        int? _lossOfCommsTimeout;
        readonly List<int> _productIds;

        public DeviceConfigBuilder()
        {
            _productIds = new List<int>();
        }

        /// <summary>
        /// The ReplyTimeout settng in milliseconds
        /// </summary>
        public int? ReplyTimeout => _replyTimeout;

        /// <summary>
        /// The WriteTimeout setting milliseconds
        /// </summary>
        public int? WriteTimeout => _writeTimeout;

        /// <summary>
        /// The length of heartbeat interval in milliseconds. A null value means heartbeat disabled.
        /// </summary>
        public int? HeartbeatInterval => _heartbeatInterval;

        /// <summary>
        /// If specified, there must be at least one less-than-normal interval in milliseconds. If not present in a given millisecond period, a synthetic event is generated. 
        /// </summary>
        public int? LossOfCommsTimeout => _lossOfCommsTimeout;

        /// <summary>
        /// A list of acceptable product IDs to match.
        /// </summary>
        public List<int> ProductIds => _productIds;



        /// <summary>
        /// ReplyTimeout: 5000
        /// WriteTimeout: 5000
        /// HeartbeatTime: 5000 (5-second heartbeat interval)
        /// LossOfCommsTimeout: 20000 (Device disconnect detection after a 20-second loss of normal heartbeat)
        /// </summary>
        /// <returns>DeviceConfigBuilder</returns>
        public DeviceConfigBuilder Default()
        {
            _replyTimeout = 5000;
            _writeTimeout = 5000;
            _heartbeatInterval = 5000;
            _lossOfCommsTimeout = 20000;

            return this;
        }

        /// <summary>
        /// Debug defaults are the same as Default defaults except for ReplyTimeout and WriteTimeout,
        /// which are set to 10 seconds to prevent timeouts when stepping through code.
        /// </summary>
        /// <returns>DeviceConfigBuilder</returns>
        public DeviceConfigBuilder DebugDefault()
        {
            _replyTimeout = 10 * 1000;
            _writeTimeout = 10 * 1000;
            _heartbeatInterval = 5000;
            _lossOfCommsTimeout = 20000;

            return this;
        }

        /// <summary>
        /// Set the reply timeout.
        /// </summary>
        /// <param name="replyTimeout">Reply timeout in milliseconds</param>
        /// <returns>DeviceConfigBuilder</returns>
        public DeviceConfigBuilder SetReplyTimeout(int replyTimeout)
        {
            _replyTimeout = replyTimeout;
            return this;
        }
        /// <summary>
        /// Set the write timeout.
        /// </summary>
        /// <param name="writeTimeout">Write timeout in milliseconds</param>
        /// <returns>DeviceConfigBuilder</returns>
        public DeviceConfigBuilder SetWriteTimeout(int writeTimeout)
        {
            _writeTimeout = writeTimeout;
            return this;
        }

        /// <summary>
        /// Set the length of heartbeat interval in milliseconds. A null value means heartbeat disabled.
        /// </summary>
        /// <param name="heartbeatTime">Heartbeat interval in milliseconds</param>
        /// <returns>DeviceConfigBuilder</returns>
        public DeviceConfigBuilder SetHeartbeat(int heartbeatTime)
        {
            _heartbeatInterval = heartbeatTime;
            return this;
        }

        /// <summary>
        /// Disable the heartbeat interval
        /// </summary>
        /// <returns>DeviceConfigBuilder</returns>
        public DeviceConfigBuilder DisableHeartbeat()
        {
            _heartbeatInterval = null;
            return this;
        }

        /// <summary>
        /// If specified, there must be at least one less-than-normal interval in milliseconds. If not present in a given millisecond period, a synthetic event is generated.
        /// </summary>
        /// <param name="lossOfCommsTimeout">Time in milliseconds to wait before declaring loss-of-comms</param>
        /// <returns>DeviceConfigBuilder</returns>
        /// <exception cref="ArgumentOutOfRangeException"></exception>
        public DeviceConfigBuilder SetLossOfComms(int lossOfCommsTimeout)
        {
            if (lossOfCommsTimeout < 1000)
            {
                throw new ArgumentOutOfRangeException(
                    paramName: nameof(lossOfCommsTimeout),
                    message: "Must be one second or greater.");
            }

            _lossOfCommsTimeout = lossOfCommsTimeout;
            return this;
        }

        /// <summary>
        /// Disable the loss of communication timeout
        /// </summary>
        /// <returns></returns>
        public DeviceConfigBuilder DisableLossOfComms()
        {
            _lossOfCommsTimeout = null;
            return this;
        }

        /// <summary>
        /// Set loss-of-communication timeout at a multiple of the normal heartbeat interval.
        /// </summary>
        /// <param name="lossOfCommsMultiple">Interval multiple</param>
        /// <returns>DeviceConfigBuilder</returns>
        /// <exception cref="InvalidOperationException">Heartbeat is disabled, can't compute interval.</exception>
        public DeviceConfigBuilder SetLossOfCommsAsAMultipleOfHeartbeat(int lossOfCommsMultiple)
        {
            if (_heartbeatInterval.HasValue == false)
                throw new InvalidOperationException("Heartbeat is not enabled.");

            _lossOfCommsTimeout = _heartbeatInterval * lossOfCommsMultiple;
            return this;
        }

        public DeviceConfigBuilder AddProductIds(List<int> productIds)
        {
            _productIds.AddRange(productIds);
            return this;
        }

        public DeviceConfigBuilder AddProductId(int productId)
        {
            _productIds.Add(productId);
            return this;
        }

        /// <summary>
        /// Build the DeviceConfig instance
        /// </summary>
        /// <returns>DeviceConfig</returns>
        public DeviceConfig Build()
        {
            if (_replyTimeout.HasValue == false)
            {
                throw new InvalidOperationException("The reply timeout was not set.");
            }

            if (_replyTimeout.Value < 100)
            {
                throw new InvalidOperationException("The reply timeout must be positive and at least 100 ms.");
            }

            if (_writeTimeout.HasValue == false)
            {
                throw new InvalidOperationException("The write timeout was not set.");
            }

            if (_writeTimeout.Value < 10)
            {
                throw new InvalidOperationException("The write timeout must be positive and at least 10 ms.");
            }

            if (_heartbeatInterval.HasValue)
            {
                if (_heartbeatInterval.Value < 500)
                {
                    throw new InvalidOperationException("The heartbeat interval must be positive and at least 500 ms.");
                }
            }

            if (_lossOfCommsTimeout.HasValue)
            {
                if (_lossOfCommsTimeout.Value < 1)
                {
                    throw new InvalidOperationException("The loss-of-comms timeout must be positive.");
                }
            }

            foreach (var id in _productIds)
            {
                if (id < 0)
                {
                    throw new InvalidOperationException($"Product ID {id} is invalid.");
                }
            }

            return new DeviceConfig(this);
        }
    }
}
