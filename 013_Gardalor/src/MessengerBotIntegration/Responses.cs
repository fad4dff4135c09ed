using System.Net;

namespace Gardalor.MessengerBotIntegration.Responses
{
    /// <summary>How a request to the bot service ended.</summary>
    public enum ResultStatus
    {
        Ok,
        ConnectionError,
        ServerError,
        UnknownError,
        DataConflict,
        DataForbidden,
        ResourceNotFound,
        DataNotModified,
        BadRequestParameters,
        ConditionFailed,
        AuthorizationFailed
    }

    /// <summary>The answer of the bot service to one request.</summary>
    public class BotServiceResponse
    {
        public BotServiceResponse(ResultStatus resultStatus)
        {
            ResultStatus = resultStatus;
        }

        public ResultStatus ResultStatus { get; }

        public ResultStatus GetResultStatus()
        {
            return ResultStatus;
        }

        /// <summary>The status that an HTTP answer of the bot service stands for.</summary>
        public static ResultStatus FromHttpStatus(HttpStatusCode code)
        {
            switch (code)
            {
                case HttpStatusCode.OK:
                case HttpStatusCode.NoContent:
                case HttpStatusCode.Created:
                    return ResultStatus.Ok;
                case HttpStatusCode.Conflict:
                    return ResultStatus.DataConflict;
                case HttpStatusCode.Forbidden:
                    return ResultStatus.DataForbidden;
                case HttpStatusCode.NotFound:
                    return ResultStatus.ResourceNotFound;
                case HttpStatusCode.NotModified:
                    return ResultStatus.DataNotModified;
                case HttpStatusCode.BadRequest:
                    return ResultStatus.BadRequestParameters;
                case HttpStatusCode.PreconditionFailed:
                    return ResultStatus.ConditionFailed;
                case HttpStatusCode.Unauthorized:
                    return ResultStatus.AuthorizationFailed;
                case HttpStatusCode.InternalServerError:
                    return ResultStatus.ServerError;
                default:
                    return ResultStatus.UnknownError;
            }
        }
    }

    /// <summary>An answer that carries data (set when the status is Ok).</summary>
    public class BotServiceResponse<T> : BotServiceResponse
    {
        public BotServiceResponse(ResultStatus resultStatus, T data = default(T))
            : base(resultStatus)
        {
            Data = data;
        }

        public T Data { get; }
    }
}
