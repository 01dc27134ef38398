using UnityEngine;

public class GamePassed : MonoBehaviour
{
}
