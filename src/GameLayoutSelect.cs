/*
 * Fixes the layout choice: the phone layout is always off.
 */
using UnityEngine;

public class GameLayoutSelect
{
    public static bool UsePhoneLayout
    {
        get 
        {
            return false;
        }
    }
}
