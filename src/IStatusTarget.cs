/// <summary>
/// Status holders such as BuildingJson and PlayerJson name themselves for debug output.
/// </summary>
public interface IStatusTarget
{
    string DebugString();
}
