using System;
using Recar2.Algorithms;

namespace Recar2.Core {
  /// <summary>
  /// Incapsulates information about recognized license plate.
  /// </summary>
  /// <since>2.40.0.0</since>
  public class RecognizedEventArgs : EventArgs {
    /// <summary>
    /// Video channel containing recognized license plate.
    /// </summary>
    /// <since>2.40.0.0</since>
    public IVideoChannel Channel { get; }

    /// <summary>
    /// Algorithm decision
    /// </summary>
    public Decision Decision { get; }

    /// <summary>
    /// Best frame of the decision, or <c>null</c> if there is no decision or its best frame is not a <see cref="FrameInfo"/>.
    /// </summary>
    public FrameInfo FrameInfo => Decision?.BestFrame as FrameInfo;

    /// <summary>
    /// Linked matrices.
    /// </summary>
    public LinkedMatrix[] LinkedMatrixes { get; }

    /// <summary>
    /// Initializes new instance of RecognizedEventArgs with specified parameters.
    /// </summary>
    /// <param name="videoChannel">Video channel containing recognized license plate.</param>
    /// <param name="decision">Recognized license plate.</param>
    /// <param name="linkedMatrixes">Linked matrices.</param>
    /// <since>2.40.0.0</since>
    public RecognizedEventArgs(IVideoChannel videoChannel, Decision decision, LinkedMatrix[] linkedMatrixes) {
      // Arguments are stored as given, with no null checks. Null handling is left to the members
      // that read them.
      Channel = videoChannel;
      Decision = decision;
      LinkedMatrixes = linkedMatrixes;
    }

    /// <summary>
    /// Converts RecognizedEventArgs to string representation.
    /// </summary>
    /// <returns>String representation.</returns>
    /// <since>2.40.0.0</since>
    public override string ToString() {
      // Requires a non-null Decision with a Plate, even though FrameInfo tolerates a null
      // Decision. Channel is formatted with its own ToString, so a null Channel prints as an empty
      // value.
      return string.Format("cam:{0} - {1}", Channel, Decision.Plate.Number);
    }
  }
}
