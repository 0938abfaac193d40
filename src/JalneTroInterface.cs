/*
 * Holds the app's shared string constants: a version and key, a live and a test root URL, three
 * key names, and the relative paths of the versioned (v1) endpoints. Every field is public static
 * and assignable, so other code reads or replaces them at run time.
 */
using UnityEngine;
public class JalneTroInterface : MonoBehaviour
{
    public static string APP_VESION = "1.0";
    public static string APP_KEY = "YOUR_APP_KEY";
    public static string ROOT_RUL = "http://api.example/";
    public static string TEST_ROOTURL = "http://test-api.example/";
    /// <summary>
    /// Copied from TEST_ROOTURL when the type initializes, so requests built on BaseURL go to the
    /// test root. A later assignment to TEST_ROOTURL or ROOT_RUL does not change this field;
    /// BaseURL itself must be reassigned.
    /// </summary>
    public static string BaseURL = JalneTroInterface.TEST_ROOTURL;
    public static string ISCHANGE = "is_change";
    public static string REQUESTRS = "ReqestResult";
    public static string ERRORMESSAGE = "ErrorMessage";
    public static string GET_VERSION_CHECK = "v1/get_version_check";
    public static string GET_BODY_TYPE_LIST_INFO = "v1/get_body_type_list_info";
    public static string GET_BODY_LIST_INFO = "v1/get_body_list_info";
    public static string GET_GIF_ANIMATION_INFO = "v1/get_gif_animation_info";
    public static string GET_AR_ANIMATION_INFO = "v1/get_ar_animation_info";
    public static string GET_SUIT_LIST_INFO = "v1/get_suit_list_info";
    public static string GET_STICKERS_INFO = "v1/get_stickers_info";
    public static string GET_OLD2NEW_DATA = "v1/get_old2new_data";
}
