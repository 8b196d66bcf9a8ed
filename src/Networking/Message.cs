/*
 * Defines the network message set as subclasses nested in an abstract base and converts them to
 * and from XML text. A sender reads the XML property, which serializes the concrete runtime type;
 * a receiver passes that text to ParseXML, which reads the root element name, resolves it to the
 * nested class of the same name and deserializes into it. Because the root element name is the
 * type lookup key, each nested class name is also its wire tag. Most fields carry DefaultValue
 * attributes, so XmlSerializer leaves them out of the XML while they hold that value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Bonus = Shared.Bonus;

namespace Networking
{
	/// <summary>
	/// Serializable concerns runtime binary serialization; XmlSerializer, which drives the XML path
	/// below, does not depend on it.
	/// </summary>
	[Serializable]
	public abstract class Message
	{
		/// <summary>
		/// Ignored by the serializer, so it never travels in the XML; the receiving side fills it
		/// after parsing, as MessageEventSystem.InvokeEventFromXML does.
		/// </summary>
		[XmlIgnore]
		public string SenderID;

		/// <summary>
		/// Serializes the whole message again on every read; there is no setter, so the reverse
		/// direction goes through ParseXML.
		/// </summary>
		public string XML
		{
			get
			{
				MemoryStream memoryStream = new MemoryStream();
				XmlWriter xmlWriter = XmlWriter.Create(memoryStream, NetworkingSettings.xmlSettings);
				// Built from GetType() rather than typeof(Message), so the root element and the
				// fields written are those of the concrete subclass, and that root name is what
				// ParseXML reads back.
				XmlSerializer xmlSerializer = new XmlSerializer(GetType());
				xmlSerializer.Serialize(xmlWriter, this, NetworkingSettings.xmlNamespaces);
				byte[] bytes = memoryStream.ToArray();
				// Skips the first three bytes of the buffer, so the writer settings must produce a
				// three-byte prefix such as the UTF-8 byte order mark; with a buffer shorter than
				// three bytes the count goes negative and GetString throws.
				var byteCount = bytes.Length - 3;
				string xml = Encoding.UTF8.GetString(bytes, 3, byteCount);
				return xml;
			}
		}

		/// <summary>
		/// Expects the text to start directly with the root element, with no XML declaration,
		/// leading whitespace or attributes on that element, because the name is cut out by
		/// position rather than parsed.
		/// </summary>
		public static Message ParseXML(string xml)
		{
			// The tag name ends at whichever comes first, a space before a self-closing slash or
			// the first closing bracket. For "<GoldMine><Gold>5</Gold></GoldMine>" only the
			// bracket at 9 counts, giving Substring(1, 8) = "GoldMine"; for "<Login />" the space
			// at 6 precedes the bracket at 8, giving Substring(1, 5) = "Login".
			int slashCloseBracketIndex = xml.IndexOf(" /");
			int closeBracketIndex = xml.IndexOf(">");
			int closeTag = closeBracketIndex;
			if (slashCloseBracketIndex != -1 && slashCloseBracketIndex < closeBracketIndex)
				closeTag = slashCloseBracketIndex;

			string messageName = xml.Substring(
				                     1,
				                     closeTag - 1 // index of last symbol before closing bracket
			                     );
			// Reflection names nested types with a plus sign, so this resolves only classes
			// declared inside Message; any other root name yields null and the exception below.
			Type messageType = Type.GetType("Networking.Message+" + messageName);
			if (messageType == null)
			{
				throw new Exception("Received unknown message type:" + messageName);
			}
			// A null XmlResolver keeps external resources from being fetched, Normalization
			// normalizes attribute whitespace and rejects characters outside the XML range, and
			// only significant whitespace reaches the serializer.
			XmlTextReader xmlReader = new XmlTextReader(new MemoryStream(Encoding.UTF8.GetBytes(xml)));
			xmlReader.XmlResolver = null;
			xmlReader.Normalization = true;
			xmlReader.WhitespaceHandling = WhitespaceHandling.Significant;
			// Every class nested directly in Message derives from it, so a type found by the
			// lookup above casts cleanly; a body that does not match that type's shape throws from
			// Deserialize.
			Message message =
				(Message)new XmlSerializer(messageType).Deserialize(xmlReader);
			return message;
		}

		/// <summary>
		/// OpCode has no DefaultValue, so it is always written, even when Null; the other fields
		/// drop out of the XML while they hold their defaults.
		/// </summary>
		public class Login : Message
		{
			public enum AuthMethods
			{
				Null,
				Account,
				Device
			}

			public enum OperationCodes
			{
				Null,
				Login,
				Request,
				Wait,
				IncompatibleVersion
			}

			public OperationCodes OpCode;
			[System.ComponentModel.DefaultValue(AuthMethods.Null)]
			public AuthMethods AuthMethod;
			[System.ComponentModel.DefaultValue(null)]
			public string Version;
			[System.ComponentModel.DefaultValue(null)]
			public string Account;
			[System.ComponentModel.DefaultValue(null)]
			public string Password;
		}

		public class UserName : Message
		{
			public enum OperationCodes
			{
				Null,
				Get,
				Set,
				NameTakenError
			}

			/// <summary>
			/// Name and value carried as text; the public parameterless constructor is what
			/// XmlSerializer calls when it reads a list of these back.
			/// </summary>
			public class Setting
			{
				public string Name;
				public string TypeName;
				public string Value;

				public Setting() { }

				/// <summary>
				/// Stores the runtime type's short name and the value formatted with the invariant
				/// culture, so the text does not depend on the machine's locale; for example
				/// ("Volume", 0.5f) gives TypeName "Single" and Value "0.5". A null value throws at
				/// GetType.
				/// </summary>
				public Setting(string name, object value)
				{
					Name = name;
					TypeName = value.GetType().Name;
					Value = Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
				}
			}

			public OperationCodes OpCode;
			[System.ComponentModel.DefaultValue(null)]
			public string Username;
			[System.ComponentModel.DefaultValue(null)]
			public List<Setting> Settings;
		}

		public class GoldMine : Message
		{
			public enum OperationCodes
			{
				Null,
				Request,
				Response,
				Upgrade,
				TakeGold
			}

			public OperationCodes OpCode;
			[System.ComponentModel.DefaultValue(0)]
			public int Gold;
			[System.ComponentModel.DefaultValue(0)]
			public int MaxGold;
		}

		public class Character : Message
		{
			public enum OperationCodes
			{
				Null,
				Request,
				Create,
				CreateFirst,
				ListRequest,
				ListResponse,
				Set,
				Delete,
				NoEnoughtFunds
			}

			public OperationCodes OpCode;
			[System.ComponentModel.DefaultValue(null)]
			public Shared.Character.Info CharacterInfo;
			[System.ComponentModel.DefaultValue(null)]
			public List<Shared.Character.Info> CharacterInfoList;
			[System.ComponentModel.DefaultValue(null)]
			public CombatSystem.Encounter.Fighter Fighter;
			[System.ComponentModel.DefaultValue(0)]
			public int Gold;
			[System.ComponentModel.DefaultValue(0)]
			public int Cristals;
		}

		public class CharacterAttributes : Message
		{
			public enum OperationCodes
			{
				Null,
				Request,
				Set,
				Add,
				Reset,
				GiveExp
			}

			public OperationCodes OpCode;
			[System.ComponentModel.DefaultValue(null)]
			public Shared.Character.Attributes Attributes;
		}

		public class ChatMessage : Message
		{
			public enum OperationCodes
			{
				None,
				Activate,
				Deactivate,
				Message,
				Sync
			}

			public OperationCodes OpCode;
			[System.ComponentModel.DefaultValue(null)]
			public string Sender;
			[System.ComponentModel.DefaultValue(null)]
			public string Text;
			/// <summary>
			/// The DateTime converter turns the empty string into DateTime.MinValue, which equals
			/// default(DateTime), so an unset Time is left out of the XML.
			/// </summary>
			[System.ComponentModel.DefaultValue(typeof(DateTime), "")]
			public DateTime Time;
		}

		public class Inventory : Message
		{
			public enum OperationCodes
			{
				Null,
				Request,
				Response,
				Upgrade,
				ClearSlot,
				TimerReward,
				UseCristals
			}

			public OperationCodes OpCode;
			/// <summary>
			/// global:: is needed because this nested class is itself named Inventory, and inside
			/// Message that name would otherwise resolve to the class rather than the namespace.
			/// </summary>
			[System.ComponentModel.DefaultValue(null)]
			public global::Inventory.Outfit Outfit;
			[System.ComponentModel.DefaultValue(global::Inventory.Outfit.SlotType.None)]
			public global::Inventory.Outfit.SlotType SlotType;
			[System.ComponentModel.DefaultValue(typeof(DateTime), "")]
			public DateTime ServerTime;
		}

		public class ChestsMsg : Message
		{
			public enum OperationCodes
			{
				Null,
				Request,
				Response,
				Open,
				TimerReward
			}

			public OperationCodes OpCode;
			[System.ComponentModel.DefaultValue(0)]
			public int ChestsData;
			[System.ComponentModel.DefaultValue(0)]
			public long OpenTimeSpan;
			[System.ComponentModel.DefaultValue(0)]
			public int ChestUID;
			[System.ComponentModel.DefaultValue(null)]
			public global::Inventory.Chests.Reward Reward;
		}

		public class PotionsMsg : Message
		{
			public enum OperationCodes
			{
				Null,
				Request,
				Response,
				Use
			}

			public OperationCodes OpCode;
			[System.ComponentModel.DefaultValue(null)]
			public global::Inventory.Potions Potions;
			[System.ComponentModel.DefaultValue(global::Inventory.Potions.PotionType.None)]
			public global::Inventory.Potions.PotionType PotionType;
			[System.ComponentModel.DefaultValue(typeof(DateTime), "")]
			public DateTime ServerTime;
		}

		public class SpheresMsg : Message
		{
			public enum OperationCodes
			{
				Null,
				Request,
				Response,
				Craft
			}

			public OperationCodes OpCode;
			[System.ComponentModel.DefaultValue(null)]
			public global::Inventory.Spheres SpheresData;
			[System.ComponentModel.DefaultValue(global::Inventory.Spheres.SphereType.None)]
			public global::Inventory.Spheres.SphereType SphereType;
		}

		public class RunesMsg : Message
		{
			public enum OperationCodes
			{
				Null,
				Request,
				Response,
				Use,
				PullOff,
				Split,
				Expand
			}

			public OperationCodes OpCode;
			[System.ComponentModel.DefaultValue(null)]
			public global::Inventory.Runes Runes;
			[System.ComponentModel.DefaultValue(0)]
			public int itemId;
			[System.ComponentModel.DefaultValue(null)]
			public global::Inventory.Chests.Reward SplitReward;
		}

		public class GoldShopMsg : Message
		{
			public enum OperationCodes
			{
				Null,
				Buy,
				Response
			}

			public OperationCodes OpCode;
			[System.ComponentModel.DefaultValue(Shared.GoldShop.HeapType.None)]
			public Shared.GoldShop.HeapType HeapType;
			/// <summary>
			/// Written only when true, since false matches the DefaultValue.
			/// </summary>
			[System.ComponentModel.DefaultValue(false)]
			public bool Success;
		}

		public class CristallShopMsg : Message
		{
			public enum OperationCodes
			{
				Null,
				Request,
				Response
			}

			public OperationCodes OpCode;
			[System.ComponentModel.DefaultValue(Shared.CristallShop.HeapType.None)]
			public Shared.CristallShop.HeapType HeapType;
			/// <summary>
			/// Unlike GoldShopMsg.Success, this flag has no DefaultValue, so it is written even
			/// when false.
			/// </summary>
			public bool Success;
			[System.ComponentModel.DefaultValue(null)]
			public string TransactionID;
			[System.ComponentModel.DefaultValue(null)]
			public string Receipt;
			[System.ComponentModel.DefaultValue(null)]
			public string Platform;
		}

		public class Moder : Message
		{
			public enum OperationCodes
			{
				Null,
				Request,
				Response,
				Rating
			}

			public OperationCodes OpCode;
			[System.ComponentModel.DefaultValue(0)]
			public int CharacterID;
			[System.ComponentModel.DefaultValue(0f)]
			public float Amount;
			[System.ComponentModel.DefaultValue(null)]
			public global::Inventory.Chests.Reward Reward;
			[System.ComponentModel.DefaultValue(global::Inventory.Chests.ChestTypes.None)]
			public global::Inventory.Chests.ChestTypes ChestType;
		}

		public class PromoCode : Message
		{
			public enum OperationCodes
			{
				Null,
				Request,
				Response
			}

			public OperationCodes OpCode;
			[System.ComponentModel.DefaultValue(null)]
			public string Code;
			[System.ComponentModel.DefaultValue(false)]
			public bool Success;
			[System.ComponentModel.DefaultValue(0)]
			public int Reward;
		}

		public class CristallCave : Message
		{
			public enum OperationCodes
			{
				Null,
				Request,
				Response,
				Explore,
				Charge
			}

			public OperationCodes OpCode;
			[System.ComponentModel.DefaultValue(Shared.CharacterTypes.Null)]
			public Shared.CharacterTypes Type;
			[System.ComponentModel.DefaultValue(0)]
			public int Severity;
		}

		public class RaitingMsg : Message
		{
			public enum OperationCodes
			{
				Null,
				Request,
				RequestSelf,
				Response
			}

			public OperationCodes OpCode;
			[System.ComponentModel.DefaultValue(null)]
			public List<Shared.RatingEntry> TopRaiting;
			[System.ComponentModel.DefaultValue(null)]
			public Shared.RatingEntry PlayerRaiting;
			[System.ComponentModel.DefaultValue(0)]
			public int CombatCount;
		}

		public class MatchMaking : Message
		{
			public enum OperationCodes
			{
				Null,
				StartChallenge,
				Arena,
				Cancel
			}

			public OperationCodes OpCode;
			[System.ComponentModel.DefaultValue(Shared.CharacterTypes.Null)]
			public Shared.CharacterTypes ChallengeType;
			[System.ComponentModel.DefaultValue(Shared.SceneTypes.None)]
			public Shared.SceneTypes SceneType;
		}

		public class AutoMatch : Message
		{
			public enum OperationCodes
			{
				Null,
				Run,
				Result,
				Cancel
			}

			public OperationCodes OpCode;
			[System.ComponentModel.DefaultValue(CombatSystem.AI.AIType.None)]
			public CombatSystem.AI.AIType PlayerAI;
			/// <summary>
			/// Each XmlElement attribute maps one concrete Bonus subclass to an element named after
			/// it, so list items are written inline under their own tags and the serializer can
			/// rebuild the right subclass on reading; a new Bonus subclass needs its own line here
			/// to get that mapping.
			/// </summary>
			[System.ComponentModel.DefaultValue(null)]
			[XmlElement(typeof(Bonus.Adrenaline))]
			[XmlElement(typeof(Bonus.Agility))]
			[XmlElement(typeof(Bonus.Alchemy))]
			[XmlElement(typeof(Bonus.Armor))]
			[XmlElement(typeof(Bonus.Attack))]
			[XmlElement(typeof(Bonus.Berserk))]
			[XmlElement(typeof(Bonus.BloodLust))]
			[XmlElement(typeof(Bonus.Buddist))]
			[XmlElement(typeof(Bonus.Concentration))]
			[XmlElement(typeof(Bonus.Crit))]
			[XmlElement(typeof(Bonus.Defense))]
			[XmlElement(typeof(Bonus.Dodge))]
			[XmlElement(typeof(Bonus.Effectiveness))]
			[XmlElement(typeof(Bonus.EnergyCost))]
			[XmlElement(typeof(Bonus.Fortitude))]
			[XmlElement(typeof(Bonus.Grown))]
			[XmlElement(typeof(Bonus.Guardian))]
			[XmlElement(typeof(Bonus.Hardening))]
			[XmlElement(typeof(Bonus.Intellect))]
			[XmlElement(typeof(Bonus.Intuition))]
			[XmlElement(typeof(Bonus.MaxEnergy))]
			[XmlElement(typeof(Bonus.MaxHealth))]
			[XmlElement(typeof(Bonus.Pervasion))]
			[XmlElement(typeof(Bonus.Poisoner))]
			[XmlElement(typeof(Bonus.Potion))]
			[XmlElement(typeof(Bonus.Rage))]
			[XmlElement(typeof(Bonus.Regeneration))]
			[XmlElement(typeof(Bonus.Rest))]
			[XmlElement(typeof(Bonus.Shield))]
			[XmlElement(typeof(Bonus.Stamina))]
			[XmlElement(typeof(Bonus.Strength))]
			[XmlElement(typeof(Bonus.Suction))]
			[XmlElement(typeof(Bonus.Vampire))]
			public List<Bonus> PlayerBonuses;
			[System.ComponentModel.DefaultValue(0)]
			public int EnemyId;
			[System.ComponentModel.DefaultValue(CombatSystem.AI.AIType.None)]
			public CombatSystem.AI.AIType EnemyAI;
			[System.ComponentModel.DefaultValue(null)]
			public List<Bonus> EnemyBonuses;
			[System.ComponentModel.DefaultValue(Shared.SceneTypes.None)]
			public Shared.SceneTypes SceneType;
			[System.ComponentModel.DefaultValue(0)]
			public int Count;
			[System.ComponentModel.DefaultValue(null)]
			public string Result;

			/// <summary>
			/// Builds a readable summary chosen by OpCode. Run gives three lines: the player's AI
			/// and bonuses, the opponent's AI and bonuses, then scene and fight count, so both
			/// bonus lists must be non-null or ForEach throws. Result returns the received Result
			/// text, which may be null; any other code falls back to object.ToString and so to the
			/// type name.
			/// </summary>
			public override string ToString()
			{
				string result = string.Empty;
				switch (OpCode)
				{
					case OperationCodes.Run:
						result = result + "Игрок: " + PlayerAI;
						// Each bonus is appended after a single space using its own ToString.
						PlayerBonuses.ForEach(b =>
						{
							result = result + " " + b.ToString();
						});
						result = result + "\nОппонент: " + EnemyAI;
						EnemyBonuses.ForEach(b =>
						{
							result = result + " " + b.ToString();
						});
						result = result + "\nЛокация: " + SceneType + ", Всего боев: " + Count;
						break;
					case OperationCodes.Result:
						result = Result;
						break;
					default:
						result = base.ToString();
						break;
				}

				return result;
			}
		}

		public class Combat : Message
		{
			public enum OperationCodes
			{
				Null,
				Start,
				Ready,
				MakeMove,
				SyncRequire,
				PlayerDisconnect,
				PlayerReconnect
			}

			public OperationCodes OpCode;
			[System.ComponentModel.DefaultValue(null)]
			public CombatSystem.Encounter Encounter;
			[System.ComponentModel.DefaultValue(null)]
			public List<string> Abilities;
			[System.ComponentModel.DefaultValue(0)]
			public int TargetCharacterUID;
			[System.ComponentModel.DefaultValue(0)]
			public int TurnNumber;
		}

		public class CombatCallback : Message
		{
			public enum OperationCodes
			{
				Null,
				AbilityCast,
				EffectsUpdate,
				StartTurn,
				EndTurn,
				EndCombat
			}

			public OperationCodes OpCode;

			[System.ComponentModel.DefaultValue(null)]
			public string AbilityName;
			[System.ComponentModel.DefaultValue(0)]
			public int TargetCharacterUID;
			[System.ComponentModel.DefaultValue(0)]
			public int CharacterUID;
			[System.ComponentModel.DefaultValue(0)]
			public int TurnTime;
			[System.ComponentModel.DefaultValue(0)]
			public int TurnNumber;
			/// <summary>
			/// Same pattern as the bonus lists in AutoMatch: each listed Effect subclass gets its
			/// own element name so the list round-trips with the right concrete types.
			/// </summary>
			[System.ComponentModel.DefaultValue(null)]
			[XmlElement(typeof(CombatSystem.Effect.HealthChange))]
			[XmlElement(typeof(CombatSystem.Effect.EnergyChange))]
			[XmlElement(typeof(CombatSystem.Effect.PotionsChange))]
			[XmlElement(typeof(CombatSystem.Effect.ArmorChange))]
			[XmlElement(typeof(CombatSystem.Effect.Dodge))]
			[XmlElement(typeof(CombatSystem.Effect.Crit))]
			[XmlElement(typeof(CombatSystem.Effect.Shield))]
			[XmlElement(typeof(CombatSystem.Effect.Reward))]
			[XmlElement(typeof(CombatSystem.Effect.AddPersistentEffect))]
			[XmlElement(typeof(CombatSystem.Effect.RemovePersistentEffect))]
			[XmlElement(typeof(CombatSystem.Effect.UpdatePersistentEffectTurns))]
			[XmlElement(typeof(CombatSystem.Effect.UpdateComboState))]
			public List<CombatSystem.Effect> Effects;
			/// <summary>
			/// XmlIgnore keeps this out of the XML, so a freshly received callback has it at 0
			/// until local code sets it.
			/// </summary>
			[XmlIgnore]
			public float EndTurnTimePoint;
		}
	}
}
