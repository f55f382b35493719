/// <summary>
/// The kind of a JALVANEXIntroSequence slot: a scene object switched on at its time, or a slot that
/// an object registered later through AddHUDObject takes over (the first keg).
/// </summary>
public enum IntroSequenceObjectType
{
	SCENEOBJECT,
	FIRSTKEG,
}
