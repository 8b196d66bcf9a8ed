/*
 * Routes incoming XML messages to typed C# events. The constructor builds a table from each
 * Message subclass to a lambda that raises the event declared for it; InvokeEventFromXML parses
 * with Message.ParseXML, stamps the sender and looks up the lambda by the parsed object's exact
 * type. Adding a message type needs both an event and a table entry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Networking
{
	public class MessageEventSystem
	{
		/// <summary>
		/// Keyed by exact runtime type, so a subclass of a listed type would not match; filled once
		/// in the constructor.
		/// </summary>
		private Dictionary<Type, Action<Message>> _typeToEventInvokeAction;

		public MessageEventSystem()
		{
			// Each lambda reads its event field when it runs, not when the table is built, so
			// handlers added or removed later are seen; the base Message is handed to
			// SafeDynamicInvoke without a cast here.
			_typeToEventInvokeAction = new Dictionary<Type, Action<Message>>
			{
				{typeof(Message.Login), message => LoginEvent.SafeDynamicInvoke(message)},
				{typeof(Message.UserName), message => UserNameEvent.SafeDynamicInvoke(message)},
				{typeof(Message.GoldMine), message => GoldMineEvent.SafeDynamicInvoke(message)},
				{typeof(Message.Character), message => CharacterEvent.SafeDynamicInvoke(message)},
				{typeof(Message.CharacterAttributes), message => CharacterAttributesEvent.SafeDynamicInvoke(message)},
				{typeof(Message.ChatMessage), message => ChatMessageEvent.SafeDynamicInvoke(message)},
				{typeof(Message.Inventory), message => InventoryEvent.SafeDynamicInvoke(message)},
				{typeof(Message.ChestsMsg), message => ChestsEvent.SafeDynamicInvoke(message)},
				{typeof(Message.PotionsMsg), message => PotionsEvent.SafeDynamicInvoke(message)},
				{typeof(Message.SpheresMsg), message => SpheresEvent.SafeDynamicInvoke(message)},
				{typeof(Message.RunesMsg), message => RunesEvent.SafeDynamicInvoke(message)},
				{typeof(Message.GoldShopMsg), message => GoldShopIvent.SafeDynamicInvoke(message)},
				{typeof(Message.CristallShopMsg), message => CristallShopIvent.SafeDynamicInvoke(message)},
				{typeof(Message.Moder), message => ModerEvent.SafeDynamicInvoke(message)},
				{typeof(Message.PromoCode), message => PromoCodeEvent.SafeDynamicInvoke(message)},
				{typeof(Message.RaitingMsg), message => RaitingEvent.SafeDynamicInvoke(message)},
				{typeof(Message.MatchMaking), message => MatchMakingEvent.SafeDynamicInvoke(message)},
				{typeof(Message.AutoMatch), message => AutoMatchEvent.SafeDynamicInvoke(message)},
				{typeof(Message.CristallCave), message => CristallCaveEvent.SafeDynamicInvoke(message)},
				{typeof(Message.Combat), message => CombatEvent.SafeDynamicInvoke(message)},
				{typeof(Message.CombatCallback), message => CombatCallbackEvent.SafeDynamicInvoke(message)}
			};
		}

		public event Action<Message.Login> LoginEvent;
		public event Action<Message.UserName> UserNameEvent;
		public event Action<Message.GoldMine> GoldMineEvent;
		public event Action<Message.Character> CharacterEvent;
		public event Action<Message.CharacterAttributes> CharacterAttributesEvent;
		public event Action<Message.ChatMessage> ChatMessageEvent;
		public event Action<Message.Inventory> InventoryEvent;
		public event Action<Message.ChestsMsg> ChestsEvent;
		public event Action<Message.PotionsMsg> PotionsEvent;
		public event Action<Message.SpheresMsg> SpheresEvent;
		public event Action<Message.RunesMsg> RunesEvent;
		public event Action<Message.GoldShopMsg> GoldShopIvent;
		public event Action<Message.CristallShopMsg> CristallShopIvent;
		public event Action<Message.Moder> ModerEvent;
		public event Action<Message.PromoCode> PromoCodeEvent;
		public event Action<Message.RaitingMsg> RaitingEvent;
		public event Action<Message.MatchMaking> MatchMakingEvent;
		public event Action<Message.AutoMatch> AutoMatchEvent;
		public event Action<Message.CristallCave> CristallCaveEvent;
		public event Action<Message.Combat> CombatEvent;
		public event Action<Message.CombatCallback> CombatCallbackEvent;

		/// <summary>
		/// Exceptions from ParseXML, such as an unknown root tag, reach the caller before any event
		/// is raised.
		/// </summary>
		public void InvokeEventFromXML(string xml, string senderID = null)
		{
			Message message = Message.ParseXML(xml);
			message.SenderID = senderID;
			Action<Message> eventInvoker;
			if (_typeToEventInvokeAction.TryGetValue(message.GetType(), out eventInvoker))
			{
				eventInvoker(message);
			}
			else
			{
				// All 21 subclasses nested in Message have entries, so this is reached only for
				// one added there without a table entry.
				throw new Exception("No event-invoking delegate bound to type:" + message.GetType());
			}
		}
	}
}
