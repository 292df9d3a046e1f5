/// <summary>
/// Contract for work exposed through a single parameterless Run method.
/// </summary>
public interface IThreadRunnable
{
    void Run();
}
