/// <summary>
/// Writes a T to a named file and reads one back from it.
/// </summary>
public interface ISerializer<T>
{
	void Serialize(T data, string fileName);

	T Deserialize(string fileName);
}
