/*
 * Steps through a list of UI choices with next and previous buttons, showing only the element at
 * the current index and raising Selected with the new index on each step. The owner sets the
 * inclusive upper bound with SetMax and the start index with SetInitialChoice, which shows the
 * element without raising Selected.
 */
using System;
using System.Collections.Generic;
using Game.Infrastructure.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Infrastructure.Core.Lobby.SkinCustomization
{
    public class SkinCustomizationChoiceView : MonoBehaviour
    {
        [SerializeField] private Button _nextButton;
        [SerializeField] private Button _prevButton;
        [SerializeField] private List<RectTransform> _choices;
        public event Action<int> Selected;

        /// <summary>
        /// Inclusive upper index; with SetMax(3) the next button stops at index 3.
        /// </summary>
        private int _max;
        private int _currentIndex;

        private void Start()
        {
            _nextButton.onClick.AddListener(OnNextButtonClicked);
            _prevButton.onClick.AddListener(OnPrevButtonClicked);
        }
        
        public void SetInitialChoice(int index)
        {
            _currentIndex = index;
            SetChoice();
        }

        private void OnNextButtonClicked()
        {
            // Clicks at either bound are ignored, so Selected never fires with an index outside
            // 0.._max.
            if (_currentIndex >= _max)
            {
                return;
            }
            
            _currentIndex++;
            SetChoice();
            Selected?.Invoke(_currentIndex);
        }

        private void OnPrevButtonClicked()
        {
            if (_currentIndex <= 0)
            {
                return;
            }
            
            _currentIndex--;
            SetChoice();
            Selected?.Invoke(_currentIndex);
        }

        private void SetChoice()
        {
            foreach (RectTransform choice in _choices)
            {
                choice.gameObject.SetActive(false);
            }

            // All choices stay hidden here, since the loop above already turned them off.
            if (_currentIndex >= _choices.Count)
            {
                this.LogError("Not enough choices");
                return;
            }
            
            _choices[_currentIndex].gameObject.SetActive(true);
        }

        public void SetMax(int max)
        {
            _max = max;
        }

        private void OnDestroy()
        {
            _nextButton.onClick.RemoveListener(OnNextButtonClicked);
            _prevButton.onClick.RemoveListener(OnPrevButtonClicked);
        }
    }
}
