using UnityEngine;

public class Skins : MonoBehaviour
{
}
