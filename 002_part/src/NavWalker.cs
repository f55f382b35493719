/*
 * A NavFollower subclass that adds and overrides nothing.
 */
using UnityEngine;

public class NavWalker : NavFollower {
}
