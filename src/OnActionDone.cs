/// <summary>
/// Callback with no arguments, passed to the store calls for readiness, success and failure.
/// </summary>
public delegate void OnActionDone();
