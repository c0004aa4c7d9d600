// Stand-in for the UI toolkit's Rect3D: a rectangle in 3D space, used as a clipping area; nothing is clipped here.
using UnityEngine;

public struct Rect3D
{
	Vector3 m_tl, m_tr, m_bl, m_br;

	public Rect3D( Vector3 tl, Vector3 tr, Vector3 bl )
	{
		m_tl = tl;
		m_tr = tr;
		m_bl = bl;
		m_br = tr + ( bl - tl );
	}

	// Transforms the four corners by the matrix.
	public void MultFast( Matrix4x4 mat )
	{
		m_tl = mat.MultiplyPoint3x4( m_tl );
		m_tr = mat.MultiplyPoint3x4( m_tr );
		m_bl = mat.MultiplyPoint3x4( m_bl );
		m_br = mat.MultiplyPoint3x4( m_br );
	}
}
