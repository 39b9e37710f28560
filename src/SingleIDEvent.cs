/// <summary>
/// An event carrying one ID: a product key or a popup answer.
/// </summary>
public delegate void SingleIDEvent (string id);
