// Stand-in for Prime31's FacebookSessionDefaultAudience (who sees posts made with publish permissions).
public enum FacebookSessionDefaultAudience
{
	Friends
}
