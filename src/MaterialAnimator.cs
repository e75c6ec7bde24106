using UnityEngine;

/// <summary>
/// テクスチャアニメーションをコントロールするクラス
/// </summary>
[ExecuteInEditMode]
public class MaterialAnimator : MonoBehaviour
{
	/// <summary>
	/// 対象のマテリアル番号
	/// </summary>
	/// <remarks>
	/// 番号の小さいものから順に並んでいると仮定して処理させている
	/// </remarks>
	public int	m_nMateNo;

	/// [[input]] UVオフセット
	public Vector2 m_vUVOffset = new Vector2( 0, 0 );	

	/// 対象テクスチャ名
	public string[]	m_aryName = new string[]{ "_MainTex", "_ShadowTex", "_OutlineTex" };

	/// [[private]] 対象マテリアル
	private Material	m_matTarget;

	/// [[private]] IDキャッシュ
	private int			m_nId;
	
	// Use this for initialization
	void Start () {
		Init();
	}

	/// <summary>
	/// 初期化
	/// </summary>
	public void Init() {
		Renderer	renderer = GetComponent<Renderer>();
		// With fewer materials than m_nMateNo+1 (index 2 needs at least 3), m_matTarget stays null
		// and Update keeps calling Init.
		if ( renderer != null && renderer.sharedMaterials.Length > m_nMateNo ) {
			// This is the shared material, so the offset changes every renderer that uses it.
			m_matTarget = renderer.sharedMaterials[ m_nMateNo ];
			
			m_nId	= Shader.PropertyToID( "_MainTex_ST" );
		}
	}

	/// <summary>
	/// 値のバリデーション
	/// </summary>
	private void OnValidate()
	{
		Init();
	}

	// Update is called once per frame
	void Update ()
	{
		if( m_matTarget != null )
		{
			//	存在しないキーを渡すと怒られるので、条件付きで操作するように
			for( int i = 0; i < m_aryName.Length; ++i )
			{
				// Names the shader lacks are skipped, so one list can serve several shaders.
				if( m_matTarget.HasProperty( m_aryName[ i ] ) )
				{
					m_matTarget.SetTextureOffset( m_aryName[ i ], m_vUVOffset );
				}
			}
		}
		else
		{
			Init();
		}
	}
}
