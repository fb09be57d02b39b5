using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A challenge end screen (win or fail): shows the challenge's reward character.
/// </summary>
public class UIEorChallenge : MonoBehaviour
{
    public Text rewardNameLabel;
    public Character characterModel;

    public void InitializeEOR(string rewardCharacter)
    {
        rewardNameLabel.text = Localisation.GetLocalisedString(rewardCharacter.ToUpper());
        characterModel.SetCharacter(rewardCharacter);
    }
}
