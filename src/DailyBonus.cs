using UnityEngine;

public class DailyBonus : MonoBehaviour
{
}
