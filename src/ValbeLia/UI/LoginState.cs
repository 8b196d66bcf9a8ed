/*
 * Runs the login handshake and picks a character automatically. When the server sends a login
 * Request, the client answers with a device-based account and its app version. A successful Login
 * leads to a character list request, and the first list response either switches to the
 * SelectCharacter link or picks the last-played character. An incompatible version stops the
 * connection and sends the player to update. User name messages store the name and copy settings
 * sent by the server into PlayerPrefs.
 */
using UnityEngine;
using Shared;
using static Networking.Message;
using static Networking.Connection;
using ValbeLia.Loading;

namespace ValbeLia.UI
{
  public class LoginState : MonoBehaviour
  {
    public static string UserName;
    /// <summary>
    /// Cleared by the first ListResponse, after which OnCharacter ignores later lists.
    /// </summary>
    public static bool CharacterAutochoice = true;

    void OnEnable()
    {
      Client.ConnectedEvent += OnConnected;

      Client.EventSystem.LoginEvent += OnLogin;
      Client.EventSystem.UserNameEvent += OnUserName;
      Client.EventSystem.CharacterEvent += OnCharacter;
    }

    void OnDisable()
    {
      Client.ConnectedEvent -= OnConnected;

      Client.EventSystem.LoginEvent -= OnLogin;
      Client.EventSystem.UserNameEvent -= OnUserName;
      Client.EventSystem.CharacterEvent -= OnCharacter;
    }

    void OnLogin(Networking.Message.Login message)
    {
      if (message.OpCode == Networking.Message.Login.OperationCodes.Request)
      {
        // The first device ID is saved under "Account" and reused on later logins. The editor
        // suffix is added after saving, so the editor logs in under a separate account while the
        // stored value stays unchanged.
        string deviceId = PlayerPrefs.HasKey("Account") ? PlayerPrefs.GetString("Account") : ApplicationManager.DeviceID;

        PlayerPrefs.SetString("Account", deviceId);
        
        if (Application.isEditor)
        {
          deviceId += "Editor";
        }

        Client.Send(new Networking.Message.Login()
        {
          AuthMethod = Networking.Message.Login.AuthMethods.Device,
          Account = deviceId,
          Version = ApplicationManager.AppVersion
        }, true);
      }

      if (message.OpCode == Networking.Message.Login.OperationCodes.IncompatibleVersion)
      {
        // Switching the connection off stops further use of it (and any reconnect) before the app quits.
        Networking.Connection.Instance.enabled = false;
        ShowIncompatibleVersionMessage(message);
      }

      if (message.OpCode == Networking.Message.Login.OperationCodes.Login)
      {
        Client.Send(new Networking.Message.Character()
        {
          OpCode = Networking.Message.Character.OperationCodes.ListRequest
        }, true);
      }
    }

    void ShowIncompatibleVersionMessage(Networking.Message.Login message)
    {
      const string title = "Важная информация!";
      const string text = "Доступна новая версия игры!";
      const string acButtunText = "Обновление";

      // On mobile, closing the popup opens the store page and quits the app; other platforms show
      // both versions and quit on confirm.
      if (Application.platform == RuntimePlatform.IPhonePlayer)
      {
        IOSMessage.onMessagePopupComplete +=
          (MessageState s) => {
            IOSNative.RedirectToAppStoreRatingPage("APP_STORE_ID");
            Application.Quit();
          };
        IOSMessage.Create(title, text, acButtunText);
      }
      else if (Application.platform == RuntimePlatform.Android)
      {
        AndroidMessage.onMessagePopupComplete +=
          (MessageState s) => {
            AndroidNative.RedirectToAppStoreRatingPage("market://details?id=APP_PACKAGE_ID");
            Application.Quit();
          };
        AndroidMessage.Create(title, text, acButtunText);
      }
      else
      {
        MessageBox.Show(
          string.Format("Несовместимая версия {0}, требуется клиент версии {1}\nдля подключения.",
          ApplicationManager.AppVersion, message.Version), Application.Quit, null);
      }
    }

    void OnCharacter(Networking.Message.Character message)
    {
      // Autochoice
      if (CharacterAutochoice)
      {
        switch (message.OpCode)
        {
          case Networking.Message.Character.OperationCodes.ListResponse:
            CharacterAutochoice = false;
            // With no characters, the fader leads to the SelectCharacter link.
            if (message.CharacterInfoList.Count == 0)
            {
              ScreenFader.FadeAndExecute(() => this.GetComponent<Linker>().ActivateLink("SelectCharacter"));
              return;
            }

            // GetInt returns 0 when the key is missing, so a first run looks for character type 0;
            // if no entry matches, the first in the list is used.
            var lastActive = (CharacterTypes)PlayerPrefs.GetInt("LastCharacter");
            CharacterListState.CharacterInfoList = message.CharacterInfoList;
            var info = message.CharacterInfoList.Find(ci => ci.CharacterType == lastActive);
            if (info == null)
            {
              info = message.CharacterInfoList[0];
            }
            // The chosen type and ID are saved before the fader switches screens.
            PlayerPrefs.SetInt("LastCharacter", (int)info.CharacterType);
            PlayerPrefs.SetInt("CharacterId", info.CharacterID);

            ScreenFader.ShowFader(() =>
            {
              MainState.IsCharacterSelectionRequested = false;
              this.GetComponent<Linker>().ActivateLink("OnAutoSelectCharacter");
            });
            break;
        }
      }
    }

    void OnConnected()
    {
    }

    void OnUserName(Networking.Message.UserName message)
    {
      switch (message.OpCode)
      {
        case Networking.Message.UserName.OperationCodes.Set:
          UserName = message.Username;
          if (message.Settings != null)
          {
            foreach (var setting in message.Settings)
            {
              // TypeName is compared with the runtime names "Int32" and "Single". Those values go
              // to SetInt and SetFloat, and any other type is stored as a string. Floats are
              // parsed with the invariant culture and ints with the current one, and a malformed
              // value throws.
              if (setting.TypeName == typeof(int).Name)
              {
                PlayerPrefs.SetInt(setting.Name, int.Parse(setting.Value));
              }
              else if (setting.TypeName == typeof(float).Name)
              {
                PlayerPrefs.SetFloat(setting.Name, float.Parse(setting.Value, System.Globalization.CultureInfo.InvariantCulture));
              }
              else
              {
                PlayerPrefs.SetString(setting.Name, setting.Value);
              }
            }
          }
          break;
      }
    }
  }
}
