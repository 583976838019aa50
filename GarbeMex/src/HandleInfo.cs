/// <summary>The caller's data handed through EnumerationCallback while windows are enumerated; it carries nothing yet.</summary>
public struct HandleInfo
{
}
