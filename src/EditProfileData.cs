/*
 * Reply model that adds an avatar URL to the shared API status fields.
 */
using UnityEngine;
using MiniJSON;

public class EditProfileData : BaseAPIData
{
    public string avatar_url;

    public EditProfileData()
    {
    }
}
