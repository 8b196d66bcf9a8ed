/*
 * Shows the description for a chosen character type and creates that character. OpenDescription
 * parses the type name, fills the title and text from CharacterListState's table, and activates
 * this state. CreateCharacter hides the children and sends a Create message; while enabled, a
 * Character Set message moves on to _nextState.
 */
using Networking;
using static Networking.Message;
using Character = Networking.Message.Character;
using Shared;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace ValbeLia.UI
{
    public class CharacterCreationDescriptionState : MonoBehaviour
    {
        [SerializeField]
        private Text _titleText;
        [SerializeField]
        private Text _descriptionText;
        [SerializeField]
        private UIState _nextState;

        private CharacterTypes _openedCharacterType;

        void OnEnable()
        {
            Networking.Connection.Client.EventSystem.CharacterEvent += OnCharacter;
        }

        void OnDisable()
        {
            Networking.Connection.Client.EventSystem.CharacterEvent -= OnCharacter;
        }

        public void OpenDescription(string characterTypeString)
        {
            // Enum.Parse throws if the string names no CharacterTypes member, and the dictionary
            // lookup throws if that type has no description.
            _openedCharacterType = (CharacterTypes)Enum.Parse(typeof(CharacterTypes), characterTypeString);
            _titleText.text = characterTypeString;
            _descriptionText.text = CharacterListState.CharacterToDescription[_openedCharacterType];
            GetComponent<UIState>().Activate(false);
        }

        private void OnCharacter(Character message)
        {
            if (message.OpCode == Character.OperationCodes.Set)
            {
                _nextState.Activate(false);
            }
        }

        public void CreateCharacter()
        {
            // Children are hidden as soon as the request goes out; the screen moves on only when
            // OnCharacter sees a Set reply.
            transform.SetChildActivity(false);
            Networking.Connection.Client.Send(new Character() { OpCode = Character.OperationCodes.Create, CharacterInfo = new Shared.Character.Info() { CharacterType = _openedCharacterType } }, false);
        }
    }
}
