public class Watermelon : Level
{
}
