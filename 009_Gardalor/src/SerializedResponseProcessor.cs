/*
 * Sends results through the request's serializer and reports that serializer's content type. Both
 * a success with no result and an error become a Response holding a code and a message.
 */
using System;
using System.Net;
using Gardalor.ClientServer.RawProcessors.ExternalCommands;

class SerializedResponseProcessor : McHttpResponseBase
{
  public SerializedResponseProcessor
    (Action<HttpStatusCode, string, string> func, ResponseSerializer
      serializer) : base(func, serializer)
  {
  }

  protected override string ContentType
  {
    get { return requestContext.ContentType; }
  }

  protected override string SerializeResponse
    (object
      result)
  {
    if (result == null)
    {
      // A null result is replaced by code 0 and the success text, giving the client a body to
      // parse.
      result = new Response
      {
        Code = 0,
        Message = SuccessStatusText
      };
    }

    return
      requestContext.Serialize(result);
  }

  protected override string BuildErrorBody
    (McOldLegacyStatusCode
      code, string message)
  {
    var response = new Response
    {
      Code = (int)code,
      Message = message
    };

    return requestContext.
      Serialize(response);
  }
}
