/*
 * Plain holder of one photo's ids, URLs, local paths and display settings.
 */
using UnityEngine;
public class Photo
{
	public string m_photoId;
	public string m_name;
	public string m_imgUrl;
	public string m_localPath;
	public string m_videoUrl;
	public float m_ratio;
	public int m_pose;
	public int m_mode;
	public string m_authRule;
	public string m_desc;

	public string m_thumbPath;
}
