// The game-server stand-in: its answers to RaitingMsg, PromoCode and Moder.
// The rating ranks every character of every account by its fighter's Raiting; a promo code credits
// its crystals once per account; the moderator's grants go to the account (a chest to a free slot of
// its inventory, answered only when stored), the rating to the selected character's fighter.
// The character is sent again after each grant and each credited code.
using System.Collections.Generic;
using System.Linq;
using Networking;
using Shared;

namespace GameServer
{
    public partial class Account
    {
        // The promo codes this account has redeemed.
        public HashSet<string> UsedPromoCodes = new HashSet<string>();
        // The position of each character (by CharacterID) in the last rating this account was sent.
        public Dictionary<int, int> SeenRatingPositions = new Dictionary<int, int>();
    }

    partial class Session
    {
        // The promo codes and the crystals each one credits.
        public static readonly Dictionary<string, int> PromoCodes = new Dictionary<string, int>
        {
            { "WELCOME", 100 },
            { "ARENA-2017", 50 }
        };

        // The rating sends at most this many rows from the top.
        private const int TopRatingRows = 100;

        private void RatingEvents()
        {
            _events.RaitingEvent += OnRaiting;
            _events.PromoCodeEvent += OnPromoCode;
            _events.ModerEvent += OnModer;
        }

        private void OnRaiting(Message.RaitingMsg message)
        {
            if (message.OpCode != Message.RaitingMsg.OperationCodes.Request && message.OpCode != Message.RaitingMsg.OperationCodes.RequestSelf)
                return;
            // Best rating first; equal ratings in the order the characters were created.
            var ranked = _server.Accounts.Values.SelectMany(a => a.Characters.Select(c => new { Info = c, Fighter = a.Fighters[c.CharacterID] }))
                .OrderByDescending(r => r.Fighter.Raiting).ThenBy(r => r.Info.CharacterID).ToList();
            var entries = new Dictionary<int, RatingEntry>();
            for (int i = 0; i < ranked.Count; i++)
            {
                int seen;
                _account.SeenRatingPositions.TryGetValue(ranked[i].Info.CharacterID, out seen);
                entries[ranked[i].Info.CharacterID] = new RatingEntry
                {
                    Pos = i + 1,
                    PrevPos = seen,
                    UName = ranked[i].Fighter.UserName,
                    Exp = ranked[i].Info.Experience,
                    Rating = ranked[i].Fighter.Raiting
                };
            }

            var answer = new Message.RaitingMsg
            {
                OpCode = Message.RaitingMsg.OperationCodes.Response,
                PlayerRaiting = entries[_character.CharacterID],
                CombatCount = _account.Fighters[_character.CharacterID].CombatCount
            };
            var sent = new List<int> { _character.CharacterID };
            if (message.OpCode == Message.RaitingMsg.OperationCodes.Request)
            {
                var top = ranked.Take(TopRatingRows).Select(r => r.Info.CharacterID).ToList();
                answer.TopRaiting = top.Select(id => entries[id]).ToList();
                sent.AddRange(top);
            }
            foreach (var id in sent)
                _account.SeenRatingPositions[id] = entries[id].Pos;
            Send(answer);
        }

        private void OnPromoCode(Message.PromoCode message)
        {
            if (message.OpCode != Message.PromoCode.OperationCodes.Request)
                return;
            string code = (message.Code ?? string.Empty).Trim().ToUpperInvariant();
            int reward;
            bool success = PromoCodes.TryGetValue(code, out reward) && _account.UsedPromoCodes.Add(code);
            if (success)
                _account.Cristals += reward;
            Send(new Message.PromoCode { OpCode = Message.PromoCode.OperationCodes.Response, Success = success, Reward = success ? reward : 0 });
            if (success)
                SendCharacter(_character);
        }

        private void OnModer(Message.Moder message)
        {
            var answer = new Message.Moder { OpCode = Message.Moder.OperationCodes.Response };
            switch (message.OpCode)
            {
                case Message.Moder.OperationCodes.Request:
                    if (message.Reward != null)
                    {
                        _account.Gold += message.Reward.Gold;
                        _account.Cristals += message.Reward.Cristals;
                        answer.Reward = message.Reward;
                    }
                    if (_account.AddChest(message.ChestType))
                        answer.ChestType = message.ChestType;
                    break;
                case Message.Moder.OperationCodes.Rating:
                    // Amount is the new rating: the menu sends 1000 to reset it, or the current one
                    // raised or lowered by a percent.
                    _account.Fighters[_character.CharacterID].Raiting = message.Amount;
                    break;
                default:
                    return;
            }
            Send(answer);
            // The menu's funds and fighter follow the grant; the next rating change starts from it.
            SendCharacter(_character);
        }
    }
}
