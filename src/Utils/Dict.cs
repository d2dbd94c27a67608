namespace FenraLia.Utils
{
  /// <summary>
  /// One row of the account search list: the account and where it was found.
  /// </summary>
  public class Dict<TKey, TValue>
  {
    public Dict(TKey key, TValue value)
    {
      this.AccountName = key;
      this.Location = value;
    }

    public TKey AccountName { get; private set; }

    public TValue Location { get; private set; }
  }
}
