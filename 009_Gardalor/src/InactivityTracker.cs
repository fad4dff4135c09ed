/*
 * Records the tick count at the last Touch and reports expiry by asking RateLimiter.HasElapsed
 * whether 2000 ms have passed since then. Before the first Touch the stored tick is 0.
 */
using System;

internal sealed class InactivityTracker
{
  private const int InactivityTimeoutMilliseconds = 2000;

  private int _lastActivityTick;
  private Guid _sessionId;

  public InactivityTracker(Guid sessionId) {
    SessionId = sessionId;
  }

  public Guid SessionId {
    get => _sessionId;
    private set => _sessionId = value;
  }

  public bool IsExpired() {
    return RateLimiter.HasElapsed(
      _lastActivityTick,
      InactivityTimeoutMilliseconds);
  }

  public void Touch() {
    _lastActivityTick = Environment.TickCount;
  }

  public void SetSessionId(Guid sessionId) {
    SessionId = sessionId;
  }
}
