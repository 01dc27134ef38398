using UnityEngine;

public class LevelScreen : MonoBehaviour
{
}
