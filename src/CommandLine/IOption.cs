/*
 * Contract each option meets so CommandLine can match it and obtain its value.
 */
namespace RaldeVia
{
    public interface IOption
    {
        bool IsMatch(string optionText);

        bool IsMatch(string optionText,
            string[] commandLineElements, ref int index, out object value);
    }
}
