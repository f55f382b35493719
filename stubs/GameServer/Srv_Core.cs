// Stand-in for the game-server service object (created at start-up by LANBEVO_GameInfo). There is no
// server here; it holds nothing.
public class Srv_Core : SingletonResource<Srv_Core>
{
}
