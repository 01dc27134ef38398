using UnityEngine;

public class Modes : MonoBehaviour
{
}
