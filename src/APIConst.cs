/*
 * Holds the action names that FormManager.GenForm switches on to decide which fields go into a
 * request form. Every constant here appears as one of its case labels, so changing a value changes
 * which branch a caller reaches.
 */
using UnityEngine;

public class APIConst {
    
    /// <summary>
    /// These must stay const, because the case labels in GenForm need compile-time constants.
    /// </summary>
    public const string LOGIN = "login";
    public const string REGISTER = "register";
    public const string EDIT_PASSWORD = "edit_pass";
    public const string EDIT_USER = "edit_user";
    public const string SHOW_USER = "show_user";
    public const string ADD_PHOTO = "add_photo";
    public const string GET_PHOTO_LIST = "get_photo_list";
    public const string GET_PHOTO = "get_photo";
    public const string DELETE_PHOTO = "delete_photo";
    public const string EDIT_PHOTO = "edit_photo";
    public const string GET_PHOTO_COUNT = "get_photo_count";
    public const string ADD_CATE = "add_cate";
    public const string GET_CATE_LIST = "get_cate_list";
    public const string GET_CATE = "get_cate";
    public const string DELETE_CATE = "delete_cate";
    public const string EDIT_CATE = "edit_cate";
    public const string GET_CATE_COUNT = "get_cate_count";

}
