namespace Common
{
	/// <summary>
	/// MessageEventHandler is a Message event handler that
	/// allows other programs to display special text when
	/// certain events happen that would otherwise not be easy
	/// to display.
	/// </summary>
	public delegate void MessageEventHandler(object source, MessageEventArgs args);
}
