/*
 * Builds the POST form for one API request. GenForm adds the API token from NetData, then
 * dispatches on the action name to a private helper that copies positional values from the object
 * array into named fields. Each helper expects a fixed layout and calls ToString on every slot it
 * reads, so a short array or a null element in a read slot throws instead of being skipped.
 * Optional fields are left out when their text is empty or, for some actions, when it equals the
 * literal "no options". An action with no matching case yields a form holding only the token.
 */
using UnityEngine;

public class FormManager {

	/// <summary>
	/// Returns the form after the chosen helper has added its fields. For example, LOGIN with
	/// {"bob", "pw"} yields API_TOKEN, username=bob and password=pw. The action itself is not added
	/// to the form.
	/// </summary>
	public WWWForm GenForm(string action, object[] data)
	{
		WWWForm form = new WWWForm ();
		// The token is added before dispatch, so every form carries it. Its value is whatever
		// NetData holds at the moment of the call.
		form.AddField ("API_TOKEN", NetData.m_apiToken);
		switch (action) {
		case APIConst.LOGIN:
			UserLogin (data, ref form);
			break;
		case APIConst.REGISTER:
			UserRigister (data, ref form);
			break;
		case APIConst.EDIT_PASSWORD:
			EditPassword (data, ref form);
			break;
		case APIConst.EDIT_USER:
			EditUser (data, ref form);
			break;
		case APIConst.SHOW_USER:
			showUser (data, ref form);
			break;
		case APIConst.ADD_PHOTO:
			AddPhoto(data, ref form);
			break;
		case APIConst.GET_PHOTO_LIST:
			GetPhotoList(data, ref form);
			break;
		case APIConst.GET_PHOTO:
			GetPhoto(data, ref form);
			break;
		case APIConst.DELETE_PHOTO:
			DeletePhoto(data, ref form);
			break;
		case APIConst.EDIT_PHOTO:
			EditPhoto(data, ref form);
			break;
		case APIConst.GET_PHOTO_COUNT:
			GetPhotoCount(data, ref form);
			break;
		case APIConst.ADD_CATE:
			AddCate(data, ref form);
			break;
		case APIConst.GET_CATE_LIST:
			GetCateList(data, ref form);
			break;
		case APIConst.GET_CATE:
			GetCate(data, ref form);
			break;
		case APIConst.DELETE_CATE:
			DeleteCate(data, ref form);
			break;
		case APIConst.EDIT_CATE:
			EditCate(data, ref form);
			break;
		case APIConst.GET_CATE_COUNT:
			GetCateCount(data, ref form);
			break;
		}
		return form;
	}

	//------------private--------------
	private void UserLogin(object[] data, ref WWWForm form)
	{
		form.AddField ("username", data [0].ToString ());

		form.AddField ("password", data [1].ToString ());
	}

	/// <summary>
	/// Expects {username, email, password} in that order.
	/// </summary>
	private void UserRigister(object[] data, ref WWWForm form)
	{
		form.AddField ("username", data [0].ToString ());
		form.AddField ("email", data [1].ToString ());
		form.AddField ("password", data [2].ToString ());
	}

	/// <summary>
	/// Expects {userid, old password, new password} in that order.
	/// </summary>
	private void EditPassword(object[] data, ref WWWForm form)
	{
		form.AddField ("userid", data [0].ToString ());
		form.AddField ("oldPassword", data [1].ToString ());
		form.AddField ("password", data [2].ToString ());
	}

	/// <summary>
	/// Expects twelve slots. userid and oldPassword are always sent. Slots 2 to 11 are each sent
	/// only when their text is non-empty, so a caller passes empty strings for fields it wants left
	/// out of the form. Those slots must still be non-null, because ToString is called before the
	/// emptiness check.
	/// </summary>
	private void EditUser(object[] data, ref WWWForm form)
	{
		form.AddField ("userid", data [0].ToString ());
		form.AddField ("oldPassword", data [1].ToString ());
		if (!string.IsNullOrEmpty(data[2].ToString())) {
			form.AddField ("password", data [2].ToString ());
		}
		if (!string.IsNullOrEmpty (data [3].ToString ())) {
			form.AddField ("mobile", data [3].ToString ());
		}
		if (!string.IsNullOrEmpty (data [4].ToString ())) {
			form.AddField ("area", data [4].ToString ());
		}
		if (!string.IsNullOrEmpty (data [5].ToString ())) {
			form.AddField ("address", data [5].ToString ());
		}
		if (!string.IsNullOrEmpty (data [6].ToString ())) {
			form.AddField ("sign", data [6].ToString ());
		}
		if (!string.IsNullOrEmpty (data [7].ToString ())) {
			form.AddField ("weixin", data [7].ToString ());
		}
		if (!string.IsNullOrEmpty (data [8].ToString ())) {
			form.AddField ("qq", data [8].ToString ());
		}
		if (!string.IsNullOrEmpty (data [9].ToString ())) {
			form.AddField("sex", data [9].ToString ());
		}
		if (!string.IsNullOrEmpty (data [10].ToString ())) {
			form.AddField("birthday", data [10].ToString ());
		}
		if (!string.IsNullOrEmpty (data [11].ToString ())) {
			form.AddField("nickname", data [11].ToString ());
		}
	}

	private void showUser(object[] data, ref WWWForm form)
	{
		form.AddField ("userid", data [0].ToString ());
	}

	/// <summary>
	/// Expects ten slots. photo, video, ext1 to ext3 and auth_rule are always sent, even when
	/// empty, while title and description are dropped when empty. The numbered log lines show how
	/// far the method got if a slot is missing.
	/// </summary>
	private void AddPhoto(object[] data, ref WWWForm form)
	{
		Logger.Log ("AddPhoto1");
		form.AddField ("userid", data [0].ToString ());
		form.AddField ("cate_id", data [1].ToString ());
		Logger.Log ("AddPhoto2");
		form.AddField ("photo", data [2].ToString ());
		form.AddField ("video", data [3].ToString ());
		if (!string.IsNullOrEmpty (data [4].ToString ())) {
			form.AddField ("title", data [4].ToString ());
		}
		if (!string.IsNullOrEmpty(data [5].ToString ())) {
			form.AddField ("description", data [5].ToString ());
		}
		Logger.Log ("AddPhoto3");
		form.AddField ("ext1", data [6].ToString ());
		form.AddField ("ext2", data [7].ToString ());
		form.AddField ("ext3", data [8].ToString ());
		Logger.Log ("AddPhoto4");
		form.AddField ("auth_rule", data [9].ToString ());
		Logger.Log ("AddPhoto5");
	}

	/// <summary>
	/// Expects seven slots: userid, start, length, cate_id, order, auth_rule, check_sign.
	/// </summary>
	private void GetPhotoList(object[] data, ref WWWForm form)
	{
		form.AddField ("userid", data [0].ToString ());
		form.AddField ("start", data [1].ToString ());
		form.AddField ("length", data [2].ToString ());
		// The comparison is exact and case-sensitive. An empty string is not treated as absent
		// here and is sent as an empty cate_id.
		if (data [3].ToString () != "no options") {
			form.AddField ("cate_id", data[3].ToString ());
		}
		form.AddField ("order", data [4].ToString ());
		if (data [5].ToString () != "no options") {
			form.AddField ("auth_rule", data [5].ToString ());
		}
		form.AddField ("check_sign", data [6].ToString ());
	}

	private void GetPhoto(object[] data, ref WWWForm form)
	{
		form.AddField ("userid", data [0].ToString ());
		form.AddField ("photo_id", data [1].ToString ());
	}

	private void DeletePhoto(object[] data, ref WWWForm form)
	{
		form.AddField ("userid", data [0].ToString ());
		form.AddField ("photo_id", data [1].ToString ());
	}

	/// <summary>
	/// Needs eleven slots, because photo_id is read from the last one, index 10, while slots 1 to 9
	/// hold the editable values. cate_id, the field named Photo, video and title are skipped on "no
	/// options"; description is skipped when empty; ext1 to ext3 and auth_rule are always sent.
	/// </summary>
	private void EditPhoto(object[] data, ref WWWForm form)
	{
		form.AddField ("userid", data [0].ToString ());
		form.AddField ("photo_id", data [10].ToString ());
		if (data [1].ToString () != "no options") {
			form.AddField ("cate_id", data [1].ToString ());
		}
		if (data [2].ToString () != "no options") {
			form.AddField ("Photo", data [2].ToString ());
		}
		if (data [3].ToString () != "no options") {
			form.AddField ("video", data [3].ToString ());
		}
		if (data [4].ToString () != "no options") {
			form.AddField ("title", data [4].ToString ());
		}
		if (!string.IsNullOrEmpty (data [5].ToString ())) {
			form.AddField ("description", data [5].ToString ());
		}
		form.AddField ("ext1", data [6].ToString ());
		form.AddField ("ext2", data [7].ToString ());
		form.AddField ("ext3", data [8].ToString ());
		form.AddField ("auth_rule", data [9].ToString ());

	}

	private void GetPhotoCount(object[] data, ref WWWForm form)
	{
		form.AddField ("userid", data [0].ToString ());
	}

	/// <summary>
	/// Expects {userid, cate_name, new_field1}, and all three are sent unconditionally.
	/// </summary>
	private void AddCate(object[] data, ref WWWForm form)
	{
		form.AddField ("userid", data [0].ToString ());
		form.AddField ("cate_name", data [1].ToString ());
		form.AddField ("new_field1", data [2].ToString ());
	}

	/// <summary>
	/// start and length are passed through as given, with no range check.
	/// </summary>
	private void GetCateList(object[] data, ref WWWForm form)
	{
		form.AddField ("userid", data [0].ToString ());
		form.AddField ("start", data [1].ToString ());
		form.AddField ("length", data [2].ToString ());
	}

	/// <summary>
	/// Produces the same fields as DeleteCate, just as GetPhoto matches DeletePhoto. The form
	/// itself does not say which of the two was requested.
	/// </summary>
	private void GetCate(object[] data, ref WWWForm form)
	{
		form.AddField ("userid", data [0].ToString ());
		form.AddField ("cate_id", data [1].ToString ());
	}

	private void DeleteCate(object[] data, ref WWWForm form)
	{
		form.AddField ("userid", data [0].ToString ());
		form.AddField ("cate_id", data [1].ToString ());
	}

	private void EditCate(object[] data, ref WWWForm form)
	{
		form.AddField ("userid", data [0].ToString ());
		form.AddField ("cate_id", data [1].ToString ());
		form.AddField ("cate_name", data [2].ToString ());
	}

	private void GetCateCount(object[] data, ref WWWForm form)
	{
		form.AddField ("userid", data [0].ToString ());
	}
}
