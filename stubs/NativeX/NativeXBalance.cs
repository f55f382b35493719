// Stand-in for the NativeX plug-in's NativeXBalance (one redeemed currency amount, as text).
public class NativeXBalance
{
	public string amount;
}
