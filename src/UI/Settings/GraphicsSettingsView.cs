/*
 * Binds the field of view and the monitor choice to the graphics settings. Start loads the stored
 * values into the controls before adding listeners, so this first fill neither writes the settings
 * back nor moves the window. Choosing a monitor stores its index and moves the main window onto
 * that display.
 */
using System.Collections.Generic;
using Game.Infrastructure.Core.Services.Settings;
using Game.Infrastructure.Injection.ServiceLocator;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Game.Infrastructure.Core.UI.Settings
{
    public class GraphicsSettingsView : MonoBehaviour
    {
        [SerializeField] private Slider _fov;
        [SerializeField] private TMP_Dropdown _monitorDropdown;

        private ISettingsService _service;
        private List<DisplayInfo> _displays;

        private void Start()
        {
            _service = G.Get<ISettingsService>();
            _fov.value = _service.Graphics.FOV.Value;
            _fov.onValueChanged.AddListener(OnFovChanged);
            InitializeMonitorDropdown();
        }

        private void InitializeMonitorDropdown()
        {
            _displays = new List<DisplayInfo>();
            // Fills the list with the connected displays; the dropdown options follow this order,
            // so a stored index means the display at that position.
            Screen.GetDisplayLayout(_displays);

            _monitorDropdown.ClearOptions();

            List<string> monitorNames = new List<string>();
            
            foreach (var display in _displays) 
                monitorNames.Add(display.name);

            _monitorDropdown.AddOptions(monitorNames);
            _monitorDropdown.value = _service.Graphics.Monitor.Value;
            // Updates the caption to the option just selected from the stored index.
            _monitorDropdown.RefreshShownValue();

            _monitorDropdown.onValueChanged.AddListener(OnMonitorChanged);
        }

        private void OnFovChanged(float value) => 
            _service.Graphics.FOV.Value = value;

        private void OnMonitorChanged(int index)
        {
            _service.Graphics.Monitor.Value = index;

            // The index is stored even when it is out of range; the window moves only for a
            // display that is in the list.
            if (_displays != null && index >= 0 && index < _displays.Count)
            {
                DisplayInfo display = _displays[index];
                Screen.MoveMainWindowTo(ref display, display.workArea.position);
            }
        }

        private void OnDestroy()
        {
            _fov.onValueChanged.RemoveListener(OnFovChanged);
            _monitorDropdown.onValueChanged.RemoveListener(OnMonitorChanged);
        }
    }
}
