/*
 * Holds the four status and error strings that API reply models share. ToString prints them as
 * four labelled lines, each ending in a newline, and an empty field shows as a blank value.
 */
using System;

[Serializable]
public class BaseAPIData
{
    public string error = string.Empty;
    public string errorMsg = string.Empty;
	public string status = string.Empty;
	public string message = string.Empty;

    public override string ToString()
    {
        string str = string.Empty;
        str += string.Format("Error: {0}", error);
        str += "\n";
        str += string.Format("ErrorMsg: {0}", errorMsg);
        str += "\n";
        str += string.Format("Status: {0}", status);
        str += "\n";
        str += string.Format("Message: {0}", message);
        str += "\n";
        return str;
    }
}
