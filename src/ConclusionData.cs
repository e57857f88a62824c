/// <summary>
/// The figures of a finished game that the conclusion screen shows.
/// </summary>
public class ConclusionData
{
    public void ClearConclusionData()
    {
    }
}
