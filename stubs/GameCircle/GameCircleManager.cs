// Stand-in for Amazon GameCircle's GameCircleManager: the component through which the service's answers
// reach the game. The AGS*Client stand-ins queue their answers here; each Update delivers the queued ones,
// so an answer arrives on a later frame, and only while a GameCircleManager exists (as in the plug-in).
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameCircleManager : MonoBehaviour
{
	static readonly List<Action> s_answers = new List<Action>();

	static GameCircleManager()
	{
		Engine.OnReset += s_answers.Clear;
	}

	internal static void Answer(Action answer)
	{
		s_answers.Add(answer);
	}

	void Update()
	{
		Action[] answers = s_answers.ToArray();
		s_answers.Clear();
		foreach (Action answer in answers)
		{
			answer();
		}
	}
}
