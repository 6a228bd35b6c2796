/// <summary>
/// Writes its state into a SaveObject of a SaveDocument and reads it back.
/// </summary>
public interface ISaveable
{
    void Save(SaveObject saveObject, SaveDocument document);

    void Load(SaveObject saveObject, SaveDocument document);
}
