/*
 * Stops the music when the level opens. Once the player starts, the screen is letterboxed and the
 * controls are disabled. BeginRun is called after a 0.1 second delay. Touching this trigger
 * restores the music, the controls and the normal screen, then destroys this object.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(BoxCollider))]
public class IntroScene : MonoBehaviour {

	private PlatformPlayer _player;
	private PlayerControls _pControls;
	private PlatformMenu _gui;
	private MusicHandler _music;
	
	private void Awake(){
		
		_player = GameObject.FindWithTag("Player").GetComponent<PlatformPlayer>();
		_pControls = _player.GetComponent<PlayerControls>();
		_gui = GameObject.FindWithTag("Level").GetComponent<PlatformMenu>();
		_music = GameObject.Find("MusicHandler").GetComponent<MusicHandler>();
	
	}

	private void Start(){

		_music.audio.Stop();
		_music.enabled = false;

		_player.OnPlayerStarted += delegate{

			_gui.LetterBox();
			_pControls.enabled = false;

		};

		StartCoroutine(StartDelay());
	}

	private void OnTriggerEnter(Collider other){

		if(other.CompareTag("Player")){
			
			_music.enabled = true;
			_music.Play();

			_player.GetComponent<PlayerControls>().enabled = true;
			_gui.UnLetterBox();
			
			Destroy(gameObject);

		}

	}

	private IEnumerator StartDelay(){
		
		yield return new WaitForSeconds(0.1f);
		
		_player.BeginRun();
	}

}
