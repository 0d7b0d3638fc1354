/*
 * Dialog for choosing door permissions. Door names come from settings keys "Door 1" to "Door 16".
 * BlockBytes holds door numbers, and the value 255 marks an empty slot. On load, each door's radio
 * button is enabled and checked from the names, the card type and BlockBytes. On confirm, the
 * checked door numbers are packed into a new buffer and copied back into BlockBytes in reverse
 * order.
 */
using System.Windows;
using System.Windows.Controls;
using Contracts.Repositories;
using CashModule.Strings;

namespace CashModule.Views;

public partial class TuerleserWindow : Window
{
    /// <summary>
    /// All 255 means no door is selected, since 255 never matches a door number from 1 to 16.
    /// </summary>
    private byte[] blockbytes = [255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255];
    public byte[] BlockBytes
    {
        get => blockbytes;
        set => blockbytes = value;
    }

    public ISettingRepository DataService { get; set; }
    private int cardType;

    public TuerleserWindow(ISettingRepository settingRepository, int cardType)
    {
        InitializeComponent();
        Title = "Permissions";
        DataService = settingRepository;
        this.cardType = cardType;
    }
    private async void Window_Loaded(object sender, RoutedEventArgs e)
    {
        Title = SR.Türleser;
        Yes.Content = SR.Ja;
        Nein.Content = SR.Nein;
        LblTuer_Copy.Content = SR.Bezeichnung;
        LblNumber_Copy.Content = SR.Nr_;

        // Settings are read one at a time, and each row is updated right after its own read.
        for (var i = 1; i <= 16; i++)
        {
            var doorContent = await DataService.GetKey<string>($"Door {i}", "");
            UpdateDoorControl(i, doorContent, true);
        }
    }

    private void UpdateDoorControl(int doorIndex, string content, bool isActive)
    {
        bool isContentEmpty = string.IsNullOrWhiteSpace(content);
        // Card types 0 and 1 can use only doors 1 to 6.
        bool isCardTypeRestricted = cardType is 0 or 1;
        bool shouldDisable = isContentEmpty || (doorIndex >= 7 && isCardTypeRestricted);
        // Door 3 is checked if the value 3 sits anywhere in BlockBytes, whatever its position.
        bool isChecked = isActive && BlockBytes.Any(t => t == doorIndex);

        // If either control is not found by name, the row is left unchanged.
        if (FindName($"LblTuer{doorIndex}") is Label lblDoor && 
            FindName($"radDoor{doorIndex}Yes") is RadioButton radDoor)
        {
            lblDoor.IsEnabled = !shouldDisable;
            lblDoor.Content = content;
            radDoor.IsEnabled = !shouldDisable;
            radDoor.IsChecked = isChecked;
        }
    }

    private async void Button_Click(object sender, RoutedEventArgs e)
    {
        var bytes = new byte[16] { 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255 };

        for (var i = 1; i <= 16; i++)
        {
            var doorName = await DataService.GetKey<string>($"Door {i}", "");
            var isActive = !string.IsNullOrWhiteSpace(doorName);
            var radioButton = GetRadioButton(i);

            // The choice must be read before SetRadioButtonState overwrites the button.
            if (IsChecked(radioButton))
            {
                // UpdateBytes fills the first 255 slot, so the checked doors end up in ascending
                // order from index 0.
                UpdateBytes(bytes, (byte)i);
            }
            SetRadioButtonState(radioButton, isActive);
        }

        // Doors 2 and 5 checked give bytes [2,5,255,…], and then blockbytes[15]=2,
        // blockbytes[14]=5 and the rest 255. The existing array is overwritten in place, so a
        // caller holding the BlockBytes reference sees the new values.
        for (var i = 0; i < 16; i++) blockbytes[i] = bytes[15 - i];
        DialogResult = true;
        Close();
    }

    private RadioButton GetRadioButton(int index) => index switch
    {
        1 => radDoor1Yes,
        2 => radDoor2Yes,
        3 => radDoor3Yes,
        4 => radDoor4Yes,
        5 => radDoor5Yes,
        6 => radDoor6Yes,
        7 => radDoor7Yes,
        8 => radDoor8Yes,
        9 => radDoor9Yes,
        10 => radDoor10Yes,
        11 => radDoor11Yes,
        12 => radDoor12Yes,
        13 => radDoor13Yes,
        14 => radDoor14Yes,
        15 => radDoor15Yes,
        16 => radDoor16Yes,
        _ => throw new ArgumentOutOfRangeException(nameof(index))
    };

    private bool IsChecked(RadioButton radiobox) => radiobox.IsChecked.GetValueOrDefault(false);

    private void SetRadioButtonState(RadioButton radioButton, bool isActive) => radioButton.IsChecked = isActive;

    /// <summary>
    /// When no slot is 255 the value is dropped, but 16 doors never fill more than 16 slots.
    /// </summary>
    private void UpdateBytes(byte[] bytes, byte value)
    {
        for (var k = 0; k < bytes.Length; k++)
        {
            if (bytes[k] == 255)
            {
                bytes[k] = value;
                return;
            }
        }
    }

    /// <summary>
    /// Reloads the door rows from settings, and Window_Loaded does not use the null arguments.
    /// </summary>
    public void Set()
    {
        Window_Loaded(null,null);
    }
}
