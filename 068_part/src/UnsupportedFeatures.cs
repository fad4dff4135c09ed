/*
 * Answers feature queries for this edition with constants. Each of the thirteen Allow methods
 * returns false, so multi-monitor, video wall, mobile access, license plate and face recognition,
 * analytics, PTZ control, audio, archive, event export, map view, remote backup and scripting are
 * all reported unavailable.
 */
using Gardalor;

/// <summary>
/// Registered as IFeatureSupport in ConfigUpgradeSteps.Upgrade.
/// </summary>
public class UnsupportedFeatures : IService, IFeatureSupport
{
  [System.Runtime.CompilerServices.SpecialName]
  public bool AllowMultiMonitor() => false;

  [System.Runtime.CompilerServices.SpecialName]
  public bool AllowVideoWall() => false;

  [System.Runtime.CompilerServices.SpecialName]
  public bool AllowMobileAccess() => false;

  [System.Runtime.CompilerServices.SpecialName]
  public bool AllowLicensePlate() => false;

  [System.Runtime.CompilerServices.SpecialName]
  public bool AllowFaceRecognition() => false;

  [System.Runtime.CompilerServices.SpecialName]
  public bool AllowAnalytics() => false;

  [System.Runtime.CompilerServices.SpecialName]
  public bool AllowPtzControl() => false;

  [System.Runtime.CompilerServices.SpecialName]
  public bool AllowAudio() => false;

  [System.Runtime.CompilerServices.SpecialName]
  public bool AllowArchive() => false;

  [System.Runtime.CompilerServices.SpecialName]
  public bool AllowEventExport() => false;

  [System.Runtime.CompilerServices.SpecialName]
  public bool AllowMapView() => false;

  [System.Runtime.CompilerServices.SpecialName]
  public bool AllowRemoteBackup() => false;

  /// <summary>
  /// Like the others, this ignores any configuration.
  /// </summary>
  [System.Runtime.CompilerServices.SpecialName]
  public bool AllowScripting() => false;
}
