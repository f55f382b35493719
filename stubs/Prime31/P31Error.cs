// Stand-in for Prime31's P31Error (the error its plug-ins pass to failure events).
public class P31Error
{
	public string message;

	public P31Error(string message)
	{
		this.message = message;
	}

	public override string ToString()
	{
		return message;
	}
}
