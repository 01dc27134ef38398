public enum RestartType
{
	RT_Start,
	RT_Gameplay,
	RT_Levels,
	RT_Skins,
}
