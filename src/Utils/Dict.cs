namespace FenraLia.Utils
{
  /// <summary>
  /// One row of the account search list. The value, where the account was found, is not shown.
  /// </summary>
  public class Dict<TKey, TValue>
  {
    public Dict(TKey key, TValue value)
    {
      this.AccountName = key;
    }

    public TKey AccountName { get; private set; }
  }
}
