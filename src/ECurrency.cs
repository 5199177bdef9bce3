/// <summary>
/// The game's currencies: flowers and diamonds are held on the backend, money is paid through a store.
/// </summary>
public enum ECurrency
{
	flower,
	diamond,
	money
}
