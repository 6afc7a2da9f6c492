/// <summary>
/// Stores the gem total under the "GEMS" key in Ellavio and rereads it on every access; adding or
/// spending writes the new total, saves it, then sends a gem-changed event.
/// </summary>
public class GemManager : DradaVia.Utils.MonoSingleton<GemManager>
{
    public int gems
    {
        get { return Ellavio.GetInt("GEMS"); }
    }

    protected override void Init()
    {

    }

    public void AddGems(int amount)
    {
        Ellavio.SetInt("GEMS", gems + amount);
        Ellavio.Save();

        // This is sent after the write, so listeners that read gems get the new total.
        GameplayEvents.SendGemValueChangedEvent();
    }

    public void SpendGems(int amount)
    {
        Ellavio.SetInt("GEMS", gems - amount);
        Ellavio.Save();

        GameplayEvents.SendGemValueChangedEvent();
    }
}
