/// <summary>
/// Bundles a path and a target object into one callback state value.
/// </summary>
public class CallbackState
{
    public string Path;
    public object Target;

    public CallbackState(string path, object target)
    {
        Path = path;
        Target = target;
    }
}
