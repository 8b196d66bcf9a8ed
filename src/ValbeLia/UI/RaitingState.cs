/*
 * Shows a leaderboard window and keeps the rating data in static fields, so it survives between
 * openings. Start hides the form and blurs in. It requests the full rating if there is no cache or
 * the cache is over three seconds old; otherwise it requests only the player's own entry. After
 * ShowFormAfter it marks the blur as done and draws any cached data. Responses arrive through
 * OnRaitingMessage, which is subscribed only while the window is enabled; it updates the cache and
 * calls UpdateUI. UpdateUI fills the fixed locked rows, resizes a list of clones for the remaining
 * entries, and decides whether the pinned player row is shown. Update eases the scrollbar toward a
 * snapped target while there is no input.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using static Networking.Connection;
using static Networking.Message;
using Shared;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace ValbeLia.UI
{
    public class RaitingState : BluredWindow, IEndDragHandler, IDragHandler
    {
        /// <summary>
        /// This is the number of fixed rows at the top. Rating lists with fewer entries than this
        /// are rejected.
        /// </summary>
        private int _lockedRowsCount
        {
            get { return _lockedRows.Count; }
        }
        private const float _RequestDelay = 3f;
        /// <summary>
        /// This default is used until the first response sets the count.
        /// </summary>
        private static int _CombatCount = 100;
        private static float _LastRequestTime;
        /// <summary>
        /// This data is shared by every instance of the window and stays after the window closes.
        /// </summary>
        private static List<RatingEntry> _RaitingData;
        private static RatingEntry _PlayerRaiting;
        private bool _isBlured;

        [SerializeField] private Scrollbar _scrollBar;
        [SerializeField] private Text _headerText;
        [SerializeField] private RaitingRow _rowEtalon;
        [SerializeField] private List<RaitingRow> _lockedRows;
        [SerializeField] private RaitingRow _playerRow;
        private List<RaitingRow> _raitingRows = new List<RaitingRow>(16);

        private IEnumerator Start()
        {
            HideForm();

            // The target starts at the current scrollbar value, so autoscroll doesn't move the bar
            // when the window opens.
            _scrollTarget = _scrollBar.value;
            StartCoroutine(BlurAnimation(0.4f, true));
            _rowEtalon.gameObject.SetActive(false);

            // Example: reopened 2 s after the last accepted full list, only RequestSelf is sent;
            // after 3 s, or with no cache, a full Request is sent. The time is only updated when a
            // list is accepted.
            if (_RaitingData == null || Time.realtimeSinceStartup > _LastRequestTime + _RequestDelay)
                RequestRaitings();
            else
                RequestPlayerRaiting();

            yield return new WaitForSeconds(ShowFormAfter);
            _isBlured = true;
            // Without cached data the form stays hidden until a response arrives. After _isBlured
            // is set, UpdateUI shows the form itself.
            if (_RaitingData != null)
            {
                UpdateUI();
                ShowForm();
            }
        }

        private void OnEnable()
        {
            // The handler is removed again in OnDisable, so a disabled or destroyed window gets no
            // updates.
            Client.EventSystem.RaitingEvent += OnRaitingMessage;
        }

        private void OnDisable()
        {
            Client.EventSystem.RaitingEvent -= OnRaitingMessage;
        }

        private void RequestRaitings()
        {
            Client.Send(new RaitingMsg { OpCode = RaitingMsg.OperationCodes.Request }, false);
        }

        private void RequestPlayerRaiting()
        {
            Client.Send(new RaitingMsg { OpCode = RaitingMsg.OperationCodes.RequestSelf }, false);
        }

        private void OnRaitingMessage(RaitingMsg message)
        {
            print("OnRaitingMessage! OpCode: " + message.OpCode);
            if (message.OpCode != RaitingMsg.OperationCodes.Response)
                return;
            
            // A list shorter than the locked rows is ignored and the old cache is kept. With 3
            // locked rows, a 2-entry list is dropped.
            if (message.TopRaiting != null && message.TopRaiting.Count >= _lockedRowsCount)
            {
                _RaitingData = message.TopRaiting;
                _LastRequestTime = Time.realtimeSinceStartup;
            }

            if (message.PlayerRaiting != null)
                _PlayerRaiting = message.PlayerRaiting;

            // The combat count is taken from every Response, even when the list in it was
            // rejected.
            _CombatCount = message.CombatCount;

            UpdateUI();
        }

        private void UpdateUI()
        {
            print("Update rainting form.");

            if (_RaitingData == null || _RaitingData.Count < _lockedRowsCount)
            {
                Debug.LogWarning("Raiting data is null or empty.");
                return;
            }

            // count is the current number of clones minus the number needed. Example: 3 locked
            // rows, 8 entries and 10 clones gives 10 - 5 = 5, so five clones are destroyed. With
            // 10 entries and 4 clones it gives -3, so three are created.
            var count = _raitingRows.Count - (_RaitingData.Count - _lockedRowsCount);
            if (count > 0)
            {
                var keptRowsCount = _raitingRows.Count - count;
                // Rows are removed from the end, so the indices still to be visited stay valid.
                for (int i = _raitingRows.Count - 1; i >= keptRowsCount; i--)
                {
                    Destroy(_raitingRows[i].gameObject);
                    _raitingRows.RemoveAt(i);
                }
            }

            if (count < 0)
            {
                for (int i = count; i < 0; i++)
                {
                    // Clones are placed beside the template, which stays inactive.
                    var newRow = Instantiate(_rowEtalon, _rowEtalon.transform.parent);
                    newRow.gameObject.SetActive(true);
                    _raitingRows.Add(newRow);
                }
            }

            for (int i = 0; i < _lockedRowsCount; i++)
                _lockedRows[i].ShowEntry(_RaitingData[i]);

            // Entry i goes to clone i minus the locked count, so entry 3 with 3 locked rows fills
            // the first clone.
            for (int i = _lockedRowsCount; i < _RaitingData.Count; i++)
                _raitingRows[i - _lockedRowsCount].ShowEntry(_RaitingData[i]);

            _playerRow.ShowPlayerEntry(_PlayerRaiting, _CombatCount);
            // Positions up to the locked-row count are already on screen in the locked rows, so
            // the pinned player row is hidden. Otherwise its visibility depends on the scroll
            // position.
            if (_PlayerRaiting.Pos <= _lockedRows.Count)
                _playerRow.gameObject.SetActive(false);
            else
                OnSliderChanged();

            if (_isBlured)
                ShowForm();
        }

        public void OnCloseButton()
        {
            AudioManager.Play(AudioManager.SoundType.Close);
            StopAllCoroutines();
            print("OnCloseButton");
            // The parent's OnClose link fires only after the fade-out.
            StartCoroutine(HideSlowly(() => { transform.parent.GetComponent<Linker>().ActivateLink("OnClose", false); }));
        }

        private IEnumerator ActivateLinkDelayed(string link)
        {
            // Waits ButtonDelay seconds, then fires the named link on the parent's Linker.
            yield return new WaitForSeconds(ButtonDelay);
            transform.parent.GetComponent<Linker>().ActivateLink(link, false);
        }

        public void OnSliderChanged()
        {
            const int playerVisibleRange = 7;
            var dVisibleFirstPlayerPos = playerVisibleRange;

            var hiddenRowsCount = _raitingRows.Count;
            hiddenRowsCount -= playerVisibleRange;

            // One scroll step per clone row beyond the visible seven. Example: 17 clones give
            // dUnit = 0.1, and scrollbar 0.7 gives pos 3. Seven clones or fewer make one step.
            var dUnit = 1f / Mathf.Max(hiddenRowsCount, 1);
            // pos is how many steps the view has scrolled down from the top.
            var pos = (1 - _scrollBar.value) / dUnit;
            // Snaps the value to the nearest multiple of dUnit, rounding ties down. With dUnit
            // 0.1, a value of 0.73 gives ceil(6.8) = 7, which is 0.7; a value of 0.75 gives
            // ceil(7.0), also 0.7.
            _scrollTarget = Mathf.Ceil(_scrollBar.value / dUnit - 0.5f) * dUnit;

            if (_PlayerRaiting.Pos > _lockedRows.Count)
            {
                var playerPos = dVisibleFirstPlayerPos + pos;
                var holf = playerVisibleRange / 2f;
                // Continuing the 17-clone example, pos 3 gives playerPos 10. The window is
                // ceil(6.5) = 7 to floor(13.5) = 13, and a player position in that range hides the
                // pinned row.
                var minPlayerPos = Mathf.CeilToInt(playerPos - holf);
                var maxPlayerPos = Mathf.FloorToInt(playerPos + holf);
                if (_PlayerRaiting.Pos >= minPlayerPos && _PlayerRaiting.Pos <= maxPlayerPos)
                {
                    _playerRow.gameObject.SetActive(false);
                }
                else
                {
                    _playerRow.gameObject.SetActive(true);
                }
            }
        }

        #region autoscroll

        private void AutoCorrectScroll()
        {
            var deltha = _scrollTarget - _scrollBar.value;
            // A difference within ±0.0001 counts as having arrived.
            if (deltha > -0.0001f && deltha < 0.0001f)
                return;

            // The bar moves at most 1 / clone count per second; with 10 clones that is 0.1. With
            // no clones the step is infinite, so the bar jumps straight to the target.
            var scrollSpeed = Time.deltaTime / _raitingRows.Count;

            if (Mathf.Abs(deltha) > scrollSpeed)
                deltha = scrollSpeed * Mathf.Sign(deltha);

            _scrollBar.value += deltha;
        }

        private void Update()
        {
            // Input.anyKey also covers mouse buttons, so autoscroll waits while the user is
            // dragging with mouse or touch.
            if (!Input.anyKey && Input.touchCount == 0)
                AutoCorrectScroll();
        }

        #endregion

        #region CR
        public void OnCRTextButton(GameObject sender)
        {
            // The tooltip position is an offset in the sender's local space. The text is a fixed
            // explanation of the CR label.
            Tooltip.Show(sender.transform.TransformPoint(new Vector3(12, 21)), "Калибровка рейтинга - это процесс определения навыка игрока");
        }
        #endregion

        #region Drag
        void IEndDragHandler.OnEndDrag(PointerEventData eventData)
        {
            // The drag delta is added up during a drag and cleared when the drag ends.
            _swipeDir = Vector2.zero;
        }

        void IDragHandler.OnDrag(PointerEventData eventData)
        {
            _swipeDir += eventData.delta;
        }

        private const int MinSwipe = 50;
        private Vector2 _swipeDir = new Vector2();

        /// <summary>
        /// Overwritten in Start with the scrollbar's actual value.
        /// </summary>
        private float _scrollTarget = 1;
        #endregion

    }
}
