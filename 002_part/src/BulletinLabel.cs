/*
 * Scrolls one bulletin message at a time across a UILabel, from past m_rightmost to past
 * m_leftmost, then moves on to the next. Messages come from the "bulletin" A/B test URL when it is
 * set and fetched, and otherwise from the bundled m_bulletins text, one message per line. The
 * message index persists in PlayerPrefs, so the rotation carries over between runs. The tween is
 * paused and resumed with the object's enabled state.
 */
using UnityEngine;

public class BulletinLabel : MonoBehaviour
{
    private string[] m_messages;

	public TextAsset m_bulletins;
    public Transform m_leftmost;
    public Transform m_rightmost;
    public float m_scrollRate = 3.0f;
    public float m_xPerCharacter = 1.0f;

    private UILabel m_label = null;
    private bool m_bLiveMessage = false;

    private void Awake()
    {
        AutoCreatedSingleton<RRGABTestManager>.Instance.RegisterForABData( GotABTestData );
    }

    private void GotABTestData()
    {
        string sBulletinURL = AutoCreatedSingleton<RRGABTestManager>.Instance.GetTestValue( "bulletin" );
        if ( sBulletinURL != string.Empty )
        {
            WWWProcessor wwwProcessor = WWWProcessor.CreateInstance();
            // A failed download falls back to the bundled text.
            wwwProcessor.GetURL( sBulletinURL, ( bool bSuccess, string data ) =>
                {
                    UnityEngine.Debug.Log("bulletin: " + bSuccess + " " + data);
                    if (bSuccess)
                        ProcessBulletins(data);
                    else
                        ProcessBulletins(m_bulletins.text);
                }, 0.0f );
        }
        else
        {
            ProcessBulletins(m_bulletins.text);
        }
    }

	private void Start()
    {
        m_label = GetComponent< UILabel >();

        if (m_messages == null)
        {
            ProcessBulletins(m_bulletins.text);
        }
	}

    private void ProcessBulletins(string inData)
    {
        // Splits on CRLF or LF; for example, "a\r\nb" yields "a" and "b".
        string[] temp = inData.Split(new string[2] { "\r\n", "\n" }, System.StringSplitOptions.None);

        // Remove leading/trailing whitespace and quote characters.
        for (int i = 0; i < temp.Length; ++i)
        {
            temp[i] = temp[i].Trim(new char[] { ' ', '\t', '\n', '\x0b', '\f', '\r', '"' });
        }

        // A single line, including an empty download, leaves the previous messages in place.
        if (temp.Length > 1)
        {
            m_messages = temp;
        }
    }

	private void OnEnable()
    {
        if ( m_messages != null && m_label != null )
        {
            // A tween already running is resumed rather than restarted with a new message.
            if ( !m_bLiveMessage )
            {
                SelectMessage();
            }
            else
            {
                iTween.Resume( gameObject );
            }
        }
	}

    private void OnDisable()
    {
        if ( m_bLiveMessage )
        {
            iTween.Pause( gameObject );
        }
    }

    private void SelectMessage()
    {
        int index = PlayerPrefs.GetInt( "Bulletin", 0 );
        // The stored index wraps by the message count; for example, a saved 7 with 5 messages
        // shows message 2.
        index = index % m_messages.Length;
        m_label.text = m_messages[ index ];

        float messageLength = m_messages[ index ].Length;
        float extraWidth = m_xPerCharacter * messageLength;

        // The message starts extraWidth right of m_rightmost and ends extraWidth left of
        // m_leftmost. For example, points at -200 and 200, 20 characters at 5 units and a rate of
        // 3 give a time of 500 × 2 / 3 ≈ 333 s.
        float fullRunDistance = Mathf.Abs( m_leftmost.localPosition.x - m_rightmost.localPosition.x ) + extraWidth;

        gameObject.transform.localPosition = new Vector3( m_rightmost.localPosition.x + extraWidth, 0.0f, 0.0f );
        m_bLiveMessage = true;
        // On completion iTween calls SelectMessage again, so the messages keep cycling.
        iTween.MoveTo( gameObject, iTween.Hash(
            "position", new Vector3( m_leftmost.localPosition.x - extraWidth, 0.0f, 0.0f ),
            "time", fullRunDistance * 2.0f / m_scrollRate,
            "easetype", iTween.EaseType.linear,
            "oncomplete", "SelectMessage", "oncompletetarget", gameObject,
            "islocal", true
            )
        );

        ++index;
        PlayerPrefs.SetInt( "Bulletin", index );
    }

	private void Update()
    {
	
	}
}
