/*
 * Declares three serializable exception types for car command handling, one each for processing,
 * license and connection failures. Each derives from ApplicationException and passes every
 * constructor straight to the base. Callers can therefore tell the failure kinds apart by type
 * alone. Message, inner exception and serialized state behave as they do in the base class.
 */
using System;
using System.Runtime.Serialization;

namespace PlateRecognition.Client {
  [Serializable]
  class CarCommandProcessingException : ApplicationException {
    public CarCommandProcessingException() { }
    public CarCommandProcessingException(string message) : base(message) { }
    public CarCommandProcessingException(string message, Exception inner) : base(message, inner) { }
    /// <summary>
    /// Serialization constructor, so the exception can be rebuilt from SerializationInfo when it is
    /// deserialized.
    /// </summary>
    protected CarCommandProcessingException(
      SerializationInfo info,
      StreamingContext context) : base(info, context) { }
  }

  [Serializable]
  class CarCommandLicenseException : ApplicationException {
    public CarCommandLicenseException() { }
    public CarCommandLicenseException(string message) : base(message) { }
    public CarCommandLicenseException(string message, Exception inner) : base(message, inner) { }
    protected CarCommandLicenseException(
      SerializationInfo info,
      StreamingContext context) : base(info, context) { }
  }

  [Serializable]
  class CarCommandConnectionException : ApplicationException {
    public CarCommandConnectionException() { }
    public CarCommandConnectionException(string message) : base(message) { }
    public CarCommandConnectionException(string message, Exception inner) : base(message, inner) { }
    protected CarCommandConnectionException(
      SerializationInfo info,
      StreamingContext context) : base(info, context) { }
  }
}
