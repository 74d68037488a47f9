/*
 * Contract for reading an email body, then querying elements by text position.
 */
namespace OkoMailTools
{
    public interface ImyEmail
    {
        string GetBody(string EmlPath);
        bool IsHTML();
        string GetHrefFromPos(int TextPos);
        string GetTypeFromPos(int TextPos);
    }
}
