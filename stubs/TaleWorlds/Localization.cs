// Stand-in for the game's API (TaleWorlds.Localization): a text that is not translated.
namespace TaleWorlds.Localization
{
    public class TextObject
    {
        private readonly string value;

        public TextObject(string value)
        {
            this.value = value;
        }

        public override string ToString()
        {
            return value;
        }
    }
}
