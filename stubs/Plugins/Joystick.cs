// Stand-in for the on-screen joystick asset: PlayerController only holds a reference to it.
using UnityEngine;

public class Joystick : MonoBehaviour
{
}
