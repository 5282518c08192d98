/*
 * Sends an ORION ME IR request with the given message type over suspended communications and
 * returns the response stream. Any payload is written little-endian into the request stream before
 * GetResponse, so it is part of the sent request.
 */
using System;
using CalvaVo.FieldSoftware.Communications;
using CalvaVo.FieldSoftware.Native;

namespace CalvaVo.FieldSoftware.ESeriesProgrammer
{
  public static class ISuspendedCommunicationsExtensions
  {
    public static System.IO.Stream GetMeResponse(this ISuspendedCommunications coms, byte messageType, Action<StreamBase> payload)
    {
        var source = new Orion.OrionMeIRRequest(coms)
        {
            MessageType = messageType
        };
        if(payload != null)
        {
            payload(new LittleEndianStream(source.GetRequestStream()));
        }

        return source.GetResponse().GetResponseStream();
    }

    public static System.IO.Stream GetMeResponse(this ISuspendedCommunications coms, byte messageType)
    {
        return GetMeResponse(coms, messageType, null);
    }
  }
}
