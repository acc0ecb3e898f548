/// <summary>
/// Something whose quest can be ended through FinishQuest.
/// </summary>
public interface IQuest
{
    void FinishQuest();
}
