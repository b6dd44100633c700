/// <summary>
/// A save file: GetFileName names it, GetDefault gives the data used when there is no file.
/// </summary>
public abstract class SaveJsonData
{
    public abstract string GetFileName { get; }

    public abstract T GetDefault<T>() where T : class;
}
