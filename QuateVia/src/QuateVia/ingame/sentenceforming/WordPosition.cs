using UnityEngine;
using UnityEngine.UI;

namespace QuateVia.ingame.sentenceforming
{
    /// <summary>
    /// A holder (drop box) for the words to be put into.
    /// Behaviour that helps to determine which piece should be put into this box.
    /// </summary>
    public class WordPosition : MonoBehaviour {

        public enum WordPositionStatus {
            Free,   // the position is empty
            Used,   // the position is occupied by a word and no more words can be placed in to it.
            Predetermined,  // the word in this position is given beforehand and cannot be moved or changed.
        };
        public WordPositionStatus status;

        public Color highlightColor = Color.white;
        [SerializeField]
        private Image tempHolderImage;

        private SentenceTrialObject _currentText;
        public SentenceTrialObject CurrentText {
            get
            {
                return _currentText;
            }
            set
            {
				// Replacing a word first returns the old one to its start position and unlinks it.
				if (_currentText != null)
				{
					_currentText.draggableText.Holder = null;
				    _currentText.draggableText.ResetPos();
					_currentText = null;
				}

				if (value != null)
				{
				    // The word becomes a child of this holder, which sentence reading depends on.
				    value.transform.SetParent(transform);
					status = WordPositionStatus.Used;
					tempHolderImage.gameObject.SetActive(false);
					value.draggableText.Holder = this;
					value.draggableText.InPlace = true;
					_currentText = value;
				}
				else 
				{
                    // Setting null always marks the holder Free, including a Predetermined one.
                    status = WordPositionStatus.Free;
					tempHolderImage.gameObject.SetActive(true);
				}
            }
        }

        private Color normalColor = Color.gray;

        private void Awake()
        {
			// Remembers the inspector colour so SetPotential(false) can restore it.
			normalColor = tempHolderImage.color;
        }

        public void SetPotential(bool value)
		{
			if (value)
			{
				tempHolderImage.color = highlightColor;
				if (_currentText != null)
				{
					_currentText.draggableText.Highlight = true;
				}
			}
			else 
			{
				tempHolderImage.color = normalColor;
				if (_currentText != null)
				{
					_currentText.draggableText.Highlight = false;
				}
			}
        }
    }
}
