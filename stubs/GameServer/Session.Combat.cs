// The game-server stand-in: its answers to MatchMaking, Combat and the fight's CombatCallbacks. The
// search ends with an opponent it plays itself; after the client's Ready it runs the turns, on its
// own clock for the opponent's moves and the turn time-outs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using CombatSystem;
using Inventory;
using Networking;
using Info = Shared.Character.Info;

namespace GameServer
{
    partial class Session
    {
        private Timer _combatTimer;
        private int _scheduled;
        private Encounter _encounter;
        private Info _fightCharacter;
        private Encounter.Fighter _player, _opponent, _turnFighter;
        private bool _ready;
        // The client plays the casts sent so far until then; a turn's time starts after them.
        private DateTime _castsEnd;
        private DateTime _turnEnd;

        private void CombatEvents()
        {
            _events.MatchMakingEvent += OnMatchMaking;
            _events.CombatEvent += OnCombat;
        }

        // Runs the action on the accounts lock after the delay, instead of the one scheduled before.
        private void Schedule(TimeSpan delay, Action action)
        {
            int scheduled = ++_scheduled;
            _combatTimer?.Dispose();
            _combatTimer = new Timer(_ =>
            {
                lock (_server.Accounts)
                {
                    try
                    {
                        if (scheduled == _scheduled)
                            action();
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("Combat stopped: " + e);
                    }
                }
            }, null, delay > TimeSpan.Zero ? delay : TimeSpan.Zero, Timeout.InfiniteTimeSpan);
        }

        private void Unschedule()
        {
            _scheduled++;
            _combatTimer?.Dispose();
        }

        private void OnMatchMaking(Message.MatchMaking message)
        {
            switch (message.OpCode)
            {
                case Message.MatchMaking.OperationCodes.Arena:
                    Send(new Message.MatchMaking { OpCode = Message.MatchMaking.OperationCodes.Arena });
                    Schedule(CombatRules.SearchTime, StartFight);
                    break;
                case Message.MatchMaking.OperationCodes.Cancel:
                    if (_encounter == null)
                        Unschedule();
                    Send(new Message.MatchMaking { OpCode = Message.MatchMaking.OperationCodes.Cancel });
                    break;
            }
        }

        private void OnCombat(Message.Combat message)
        {
            switch (message.OpCode)
            {
                case Message.Combat.OperationCodes.Ready:
                    if (_encounter == null)
                        break;
                    if (!_ready)
                    {
                        _ready = true;
                        _castsEnd = DateTime.UtcNow;
                        StartTurn(_player);
                    }
                    else
                        SendStartTurn(); // after a resync: the turn that runs, with the time it has left
                    break;
                case Message.Combat.OperationCodes.SyncRequire:
                    if (_encounter != null)
                        Send(new Message.Combat { OpCode = Message.Combat.OperationCodes.Start, Encounter = _encounter });
                    break;
                case Message.Combat.OperationCodes.MakeMove:
                    OnMove(message);
                    break;
            }
        }

        private void StartFight()
        {
            _fightCharacter = _character;
            _player = CombatRules.Copy(_account.Fighters[_character.CharacterID]);
            _player.UserName = _account.Name;
            _player.CharacterExperience = _character.Experience;
            _opponent = CombatRules.CreateOpponent(_character.Level);
            _player.CombatSpecificCharacterUID = 1;
            _opponent.CombatSpecificCharacterUID = 2;
            _player.IsInWhiteTeam = true;
            _encounter = new Encounter
            {
                Fighters = new List<Encounter.Fighter> { _player, _opponent },
                SceneType = CombatRules.Arenas[_player.CombatCount % CombatRules.Arenas.Length]
            };
            foreach (var fighter in _encounter.Fighters)
            {
                fighter.Encounter = _encounter;
                fighter.Health = fighter.Attributes.MaxHealth;
                fighter.Energy = fighter.Attributes.MaxEnergy;
                fighter.MatchmakingWeight = fighter.Attributes.TotalWeight;
                fighter.Potions = (int[])CombatRules.FightPotions.Clone();
            }
            _ready = false;
            Send(new Message.Combat { OpCode = Message.Combat.OperationCodes.Start, Encounter = _encounter });
        }

        private void StartTurn(Encounter.Fighter fighter)
        {
            _turnFighter = fighter;
            _encounter.TurnNumber++;
            _encounter.IsWhiteTurn = fighter.IsInWhiteTeam;
            var now = DateTime.UtcNow;
            if (_castsEnd < now)
                _castsEnd = now;
            _turnEnd = _castsEnd.AddMilliseconds(Encounter.TurnTime);
            SendStartTurn();
            if (fighter.AIControlled)
            {
                // The opponent moves at once: the first ability whose requirements pass.
                var ability = CombatRules.ChooseAbility(fighter);
                if (ability != null)
                    Cast(fighter, ability);
                if (_encounter != null)
                    EndTurn();
            }
            else
                Schedule(_turnEnd - now + CombatRules.MoveGrace, () =>
                {
                    Console.WriteLine("Turn " + _encounter.TurnNumber + " timed out");
                    EndTurn();
                });
        }

        private void SendStartTurn()
        {
            Send(new Message.CombatCallback
            {
                OpCode = Message.CombatCallback.OperationCodes.StartTurn,
                CharacterUID = _turnFighter.CombatSpecificCharacterUID,
                TurnNumber = _encounter.TurnNumber,
                TurnTime = Math.Max(0, (int)(_turnEnd - DateTime.UtcNow).TotalMilliseconds)
            });
        }

        // A move counts only in the player's own running turn; a potion leaves the turn running,
        // a move with nothing the fighter can cast ends it.
        private void OnMove(Message.Combat message)
        {
            if (_encounter == null || !_ready || _turnFighter != _player || message.TurnNumber != _encounter.TurnNumber
                || DateTime.UtcNow > _turnEnd + CombatRules.MoveGrace)
            {
                Console.WriteLine("Move for turn " + message.TurnNumber + " dropped: it is not the player's running turn");
                return;
            }
            bool endsTurn = false, cast = false;
            foreach (var name in message.Abilities ?? new List<string>())
            {
                Ability ability;
                if (!Ability.AbilityNameToAbility.TryGetValue(name, out ability) || !ability.CheckRequirements(_player)
                    || ability.Type == AbilityType.CharacterAbility && !_player.Abilities.Contains(name))
                    continue;
                Cast(_player, name);
                if (_encounter == null)
                    return;
                endsTurn |= ability.IsEndsTurn;
                cast = true;
            }
            if (endsTurn || !cast)
                EndTurn();
        }

        private void Cast(Encounter.Fighter caster, string abilityName)
        {
            var enemy = caster == _player ? _opponent : _player;
            var ability = Ability.AbilityNameToAbility[abilityName];
            var effects = CombatRules.Cast(caster, enemy, abilityName);
            CombatSceneManager.ApplyEffects(_encounter, effects);
            Send(new Message.CombatCallback
            {
                OpCode = Message.CombatCallback.OperationCodes.AbilityCast,
                CharacterUID = caster.CombatSpecificCharacterUID,
                TargetCharacterUID = (ability.Type == AbilityType.Potion ? caster : enemy).CombatSpecificCharacterUID,
                AbilityName = abilityName,
                Effects = effects
            });
            var now = DateTime.UtcNow;
            _castsEnd = (_castsEnd > now ? _castsEnd : now).AddMilliseconds(ability.CastDuration);
            if (_player.Health <= 0 || _opponent.Health <= 0)
                EndCombat();
        }

        private void EndTurn()
        {
            var fighter = _turnFighter;
            var effects = CombatRules.EndTurn(fighter);
            CombatSceneManager.ApplyEffects(_encounter, effects);
            CombatRules.CountDown(fighter);
            Send(new Message.CombatCallback { OpCode = Message.CombatCallback.OperationCodes.EffectsUpdate, Effects = effects });
            Send(new Message.CombatCallback { OpCode = Message.CombatCallback.OperationCodes.EndTurn });
            if (_player.Health <= 0 || _opponent.Health <= 0)
                EndCombat();
            else
                StartTurn(fighter == _player ? _opponent : _player);
        }

        // The reward goes to the account: gold, the character's experience, its fighter's rating and
        // fight count (the first ten calibrate the rating), and a won chest in a free slot.
        private void EndCombat()
        {
            Unschedule();
            var reward = CombatRules.Reward(_player, _opponent);
            _account.Gold += reward.Gold;
            _fightCharacter.Experience += reward.Experience;
            var fighter = _account.Fighters[_fightCharacter.CharacterID];
            fighter.CharacterExperience = _fightCharacter.Experience;
            fighter.Raiting = Math.Max(0, fighter.Raiting + reward.RatingDelta);
            fighter.CombatCount++;
            reward.isChestAdded = _account.AddChest(reward.Chest);
            Send(new Message.CombatCallback { OpCode = Message.CombatCallback.OperationCodes.EndCombat, Effects = new List<Effect> { reward } });
            _encounter = null;
            _ready = false;
        }
    }
}
