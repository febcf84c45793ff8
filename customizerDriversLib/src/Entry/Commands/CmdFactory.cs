/*
 * Turns a JSON command description into an ICmd chosen by its numeric "cmd" field, and builds the
 * response stream each command waits on. CmdFactory picks the command class, and CmdRespFilter
 * narrows a device's responses to one command id while still letting connection-ending notices
 * through.
 */
using customizerDriversLib.Entry.Commands;
using customizerDriversLib.Protocol.Responses;
using customizerDriversLib.Protocol.Responses.Connections;
using System;
using System.Text.Json;
using System.Linq;
using System.Reactive.Linq;

namespace customizerDriversLib.Entry.Commands
{
    public class CmdFactory
    {
        public static ICmd FromJson(string jsonStr)
        {
            // If the "cmd" property is missing, GetProperty throws KeyNotFoundException; if its
            // value is not an integer, GetInt32 throws. Either way this happens before the switch
            // runs.
            var root = JsonDocument.Parse(jsonStr).RootElement;
            var cmdProp = root.GetProperty("cmd");
            int cmd = cmdProp.GetInt32();
            ICmd? jcmd = null;
            switch(cmd)
            {
                case 0:
                    {
                        // The whole JSON string is handed on so each command reads its own extra
                        // fields, such as the "ids" array read by ReadCmd.
                        jcmd = new ReadCmd(jsonStr);
                        break;
                    }
                case (int)DevCmd.ReadDatabaseProperties:
                    {
                        jcmd = new ReadDatabasePropertiesCmd(jsonStr);
                        break;
                    }
                case 16:
                    {
                        jcmd = new WriteCmd(jsonStr);
                        break;
                    }
                case (int)DevCmd.EnterDfu:
                    {
                        jcmd = new EnterDfuCmd();
                        break;
                    }
                default:
                    throw new ArgumentException("Unknown cmd in JSON");
            }
            return jcmd;
            
        }
    }

    public class CmdRespFilter
    {
        public static IObservable<IResponse> Create(IObservable<IResponse> deviceObs, int cmdId)
        {
            return deviceObs.Where(r => 
            {
                // Terminate and Detached connection responses pass whatever their CmdId is, so a
                // subscriber waiting for a reply also learns that the device went away.
                if (r is IConnectionResp connectionResp)
                {
                    if (connectionResp.ConnectionStatus == ConnectionStatusType.Terminate ||
                        connectionResp.ConnectionStatus == ConnectionStatusType.Detached)
                    {
                        return true;
                    }
                }

                return r.CmdId == cmdId;

            });
        }
    }
}
