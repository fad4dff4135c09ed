/*
 * Defines a parameterless callback for progress changes, so handlers receive no progress value.
 */
using Gardalor;

public delegate void ProgressChangedHandler();
