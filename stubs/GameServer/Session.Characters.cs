// The game-server stand-in: its answers to CharacterAttributes. The selected character's points are
// the base of its fighter's attributes; Add spends free points, Reset gives them all back, GiveExp
// gives the experience of the next level. Each reply is CharacterAttributes{Set} with the points,
// then, after a change, Character{Set}.
using Networking;
using Attributes = Shared.Character.Attributes;
using Info = Shared.Character.Info;

namespace GameServer
{
    partial class Session
    {
        private void CharacterEvents()
        {
            _events.CharacterAttributesEvent += OnCharacterAttributes;
        }

        private void OnCharacterAttributes(Message.CharacterAttributes message)
        {
            var fighter = _account.Fighters[_character.CharacterID];
            var attributes = new Attributes
            {
                Stamina = fighter.Attributes.StaminaBase,
                Strength = fighter.Attributes.StrengthBase,
                Intellect = fighter.Attributes.IntellectBase,
                Agility = fighter.Attributes.AgilityBase
            };
            switch (message.OpCode)
            {
                case Message.CharacterAttributes.OperationCodes.Request:
                    SendAttributes(attributes);
                    return;
                case Message.CharacterAttributes.OperationCodes.Add:
                    // Only free points are spent: none taken from an attribute, no more than the level leaves.
                    var addition = message.Attributes;
                    if (addition.Stamina >= 0 && addition.Strength >= 0 && addition.Intellect >= 0 && addition.Agility >= 0
                        && addition.TotalPoints <= attributes.GetFreePointsByLevel(_character.Level))
                        attributes.Add(addition);
                    break;
                case Message.CharacterAttributes.OperationCodes.Reset:
                    attributes.Reset();
                    break;
                case Message.CharacterAttributes.OperationCodes.GiveExp:
                    _character.Experience = Info.LevelToExperience(_character.Level + 1);
                    fighter.CharacterExperience = _character.Experience;
                    break;
            }
            fighter.Attributes.SetFighterAttributes(attributes);
            fighter.Health = fighter.Attributes.MaxHealth;
            fighter.Energy = fighter.Attributes.MaxEnergy;
            SendAttributes(attributes);
            _account.UpdateEnergy();
            SendCharacter(_character);
        }

        private void SendAttributes(Attributes attributes)
        {
            Send(new Message.CharacterAttributes { OpCode = Message.CharacterAttributes.OperationCodes.Set, Attributes = attributes });
        }
    }
}
