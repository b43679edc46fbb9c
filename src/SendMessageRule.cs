using System;
using System.Xml.Serialization;
using Newtonsoft.Json;

/// <summary>
/// In ScenarioPlayer all commands are starting with a big letter.
/// The command to send text to the other player as chat "SendMessage" is very long to write for this reason and can be abbreviated with "M".
/// </summary>
[Serializable, XmlType (TypeName = "SendMessageRule")]
public class SendMessageRule : AbstractRule
{

    public SendMessageRule ()
    {
        priority = 160;
    }

    /// <summary>
    /// Command words for chat. M is the short form of SendMessage, and both end with a space.
    /// </summary>
    [NonSerialized]
    public static string SEND_MESSAGE = "SendMessage ";

    [NonSerialized]
    public static string SEND_MESSAGE_M = "M ";

    public override void IsInitialized ()
    {
        base.IsInitialized ();
    }

    public override bool Test_UI (string actor)
    {
        return Test (actor);
    }

    public override bool Test (string actor)
    {
        // Starts from true instead of a base Test call, so only the two checks below decide.
        canDo = true;

        // only in scenario mode
        if (ww2t.ww2tmode != WW2TMode.Scenario) {
            tooltip = Tooltip.TOOLTIP_NOT_IN_SCENARIO_MODE;
            canDo = false;
        }

        // in hot seat no chat
        if (canDo && ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_HOTSEAT) {
            tooltip = Tooltip.TOOLTIP_PASS_IS_HOTSEAT;
            canDo = false;
        }

        return canDo;
    }

    public bool Command_M (string actor, string message)
    {
        return Command_SendMessage(actor, message);
    }

    public bool Command_SendMessage (string actor, string message)
    {
        bool chat = Test (actor);
        if (chat) {
            // message may contain spaces, change underlined space back
            message = message.Replace ('_', ' ');

            string prefix = "You said: ";
            // Messages from the GUI actor are logged as the player's own, and all others as from
            // the other player.
            if (actor == ww2t.guiActor) {
                vM.Log (prefix + message, Game.LOG_TYPE_MESSAGE_MY);
            } else {
                prefix = "Other Player said: ";
                vM.Log (prefix + message, Game.LOG_TYPE_MESSAGE_OTHER);
            }
        } else {
            // On refusal, the tooltip set by Test is logged as an error.
            vM.Log (tooltip, Game.LOG_TYPE_ERROR);
        }
        return chat;
    }
}
