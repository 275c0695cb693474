/*
 * On Start, shows "User: " followed by the first PlayerManager's Username, colored from the
 * player's Color value.
 */
using core.configs;
using Player;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI
{
	public class UsernameCapture : MonoBehaviour
{
	private TextMeshProUGUI _text;
	private PlayerManager _playerManager;

	public void Start()
	{
		_playerManager = FindObjectOfType<PlayerManager>();
		_text = GetComponent<TextMeshProUGUI>();
		_text.text = "User: " + _playerManager.Username;
		var color = Colors.GetPlayersColor(_playerManager.Color);
		_text.color = color;
	}
}
}
