using UnityEngine;

public class StartScreen : MonoBehaviour
{
}
