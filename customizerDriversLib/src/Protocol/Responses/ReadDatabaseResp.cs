using customizerDriversLib.Utility;

using System.Collections.Generic;
using System.Linq;

using System.Text.Json.Serialization;
using System.Text.Json;
using System;


namespace customizerDriversLib.Protocol.Responses
{
    /// <summary>
    /// const responseReadDatabase & RESPONSE_READ_DATABASE = "d";
    /// </summary>
    /// 
    /// EXAMPLE JSON MESSAGE:
    /// {
    ///		'd': [
    ///			{ 'id':0,'data':{'v':1,'n':100.0,'x':1000.0,'l':3,'p':2},'datalength':33},
    ///			{ 'id':5,'data':[101,119,105,49,32,32,32,32,51,46,48,32,32,32,32,32,32,32,32,32,32,32,32,32,32,32,32,32],'datalength':30},
    ///			{ 'id':32,'data':46.40,'datalength':9},
    ///			{ 'id':1,'data':50,'datalength':5}
    ///			],
    ///		'_cmd':0,
    ///		'_type':'response',
    ///		'_result':'ok',
    ///		'_time':'14:14:00.045',
    ///		'_id':32,
    ///		'_crc':'FB38'}
    /// 
    /// Possible datatypes for  'data' are:
    /// - all int                        via IntVal
    /// - all uint                       via UintVal
    /// - double                         via DoubleVal
    /// - string                         via StringVal
    /// - byte[]                         via ByteArrayVal
    /// - Dictionary<string, object>     ignored
    /// 
    public class ReadDatabaseResp : CborResponse
    {
        #region Properties
        [JsonPropertyName("cmd")]
        [JsonPropertyOrder(order: 1)]
        public int Cmd
        {
            get { return (int)CmdId; }
        }

        List<IVal> _data;
        [JsonPropertyName("data")]
        [JsonPropertyOrder(order: 2)]
        public List<IVal> Data
        {
            get
            {
                return _data;
            }
            private set
            {
                _data = value;
            }
        }
        #endregion


        #region DatabaseItemDataResp
        /// <summary>
        /// Response representing a received Database Item message from the device.
        /// </summary>
        [JsonConstructor]
        public ReadDatabaseResp(List<IVal> Data, Dictionary<string, object> msg):base(msg)
        {
            _data = Data;
        }


        /// <summary>
        /// Returns a JSON representation of the response for GUI or other external APIs to display the results.
        /// </summary>
        [JsonIgnore]
        public override string Result
        {
            get
            {
                return JsonSerializer.Serialize(this);
            }
        }

        /// <summary>
        /// The response's command identifier. (read database).
        /// </summary>
        [JsonIgnore]
        public override int? CmdId
        {
            get
            {
                return 0;
            }
        }

        public override string ToString()
        {
            return string.Format("{0} <cmd: {1}, raw: {2}>",
                                 nameof(ReadDatabaseResp),
                                 CmdId,
                                 StrUtil.CborObjTreeToString(Message));
        }
        #endregion 



        /* Example stream: 
        * 


            A1 # map(2)

               61 # text(1)
                  64 # "d"

               81 # array(1)
                  82 # array(2)
                     19 EB8F # unsigned(60303)
                     05 # unsigned(5)

               62 # text(2)
                  63 # "cmd"

               00 # unsigned(0)
        */
        /// <summary>
        /// Processing of a cbor tree received from the device. This tree must end up representing a valid ReadDatabaseResp object.
        /// </summary>
        /// <exception />
        public static IResponse Process(Dictionary<string, object> msg)
        {
            IResponse rtnResp = null;


            //      61 # text(1)
            //         64 # "d"
            //
            //      82 # array(2)
            //         19 EB8F # unsigned(60303) -- <-- dID
            //         05 # unsigned(5)                  -- <-- data
            if (msg.TryGetValue("data", out object rawData))
            {
                if (rawData is List<object> list)
                {
                    List<IVal> processedData = ProcessData(list);

                    if(processedData != null)
                    {
                        rtnResp = new ReadDatabaseResp(processedData, msg);
                    }
                }
            }

            return rtnResp;
        }

        private static List<IVal> ProcessData(List<object> rawData)
        {
            bool primsAreValid = true;


            List<IVal> processedData = new List<IVal>();

            foreach (object raw in rawData)
            {
                Dictionary<string, object> item = raw as Dictionary<string, object>;
                if (item == null)
                {
                    primsAreValid = false; break;
                }

                // Process the dataItemID.
                int dataItemId;
                object rawId;
                if (item.TryGetValue("id", out rawId))
                {
                    dataItemId = Convert.ToInt32(rawId);
                }
                else { primsAreValid = false; break; }


                // Process the dataItemData.
                object rawDataType;
                if (item.TryGetValue("data", out rawDataType))
                {
                    if (rawDataType is int i)
                    {
                        processedData.Add(new IntVal(value: i, name: dataItemId));
                    }
                    else if (rawDataType is uint u)
                    {
                        processedData.Add(new UintVal(value: u, name: dataItemId));
                    }
                    else if (rawDataType is double d)
                    {
                        processedData.Add(new DoubleVal(value: d, name: dataItemId));
                    }
                    else if (rawDataType is string str)
                    {
                        processedData.Add(new StringVal(value: str, name: dataItemId));
                    }
                    else if (rawDataType is byte[] bytes)
                    {
                        processedData.Add(new ByteArrayVal(value: bytes, name: dataItemId));
                    }
                    else if (rawDataType is Dictionary<string, object> dict)
                    {
                        // Ignore.

                        // Properties are currently split in a different message.
                    }
                }
                else { primsAreValid = false; break; }
            }

            if (primsAreValid == false)
            {
                return null;
            }

            return processedData; 
        }
    }
}
