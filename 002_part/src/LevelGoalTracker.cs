/*
 * Empty singleton whose object must also carry a JALVANEXResetable.
 */
using UnityEngine;

[RequireComponent(typeof(JALVANEXResetable))]
public class LevelGoalTracker : MonoSingleton<LevelGoalTracker>
{
}
