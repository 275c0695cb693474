/*
 * Sets this object's TextMeshPro label to the given username, colored from playerColor, looking up
 * the label on every call.
 */
using core.configs;
using TMPro;
using UnityEngine;

namespace Game.UI
{
	public class UsernameShower : MonoBehaviour
	{
	    private TextMeshProUGUI _text;
	    
	    public void SetUsername(string username, int playerColor)
	    {
	        _text = GetComponent<TextMeshProUGUI>();
	        _text.text = username;
	        var color = Colors.GetPlayersColor(playerColor);
	        _text.color = color;
	    }
	}
}
