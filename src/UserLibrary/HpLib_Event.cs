/*
 * Runs binary event scripts as a bytecode interpreter that works on up to EventMaxNumber event
 * slots at once. A script file is cached in a file slot. SetEventer finds a named event in the
 * file's header, copies that event's block table and code into a free event slot, and loads the
 * slot's string table. Play then decodes 2-byte opcodes from the slot's read position until a
 * handler ends that slot's turn. Handlers that must wait (frame and time waits, system messages,
 * telops, sub events) move the read position back, so the same opcode runs again on the next Play.
 * All reads go through playingNumber, which Play sets first, and ef flags gate jumps, block calls
 * and event starts.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using AUDIO;
using System.Text;
using UserScene;

namespace UserLibrary
{
    /// <summary>
    /// Abstract singleton base: a subclass passes itself as T and implements GameEvent for opcodes
    /// this class does not decode and EntryMessage for talk lines. All interpreter state below is
    /// per instance.
    /// </summary>
    public abstract class HpLib_Event<T> : SingletonMonoBehaviour<T> where T : SingletonMonoBehaviour<T>
    {
        [SerializeField]
        [Tooltip("イベント中で実時間で待機させる場合、\nTimeScaleの影響を受けるかどうかの判定です。\nチェックを入れると影響を受けます。")]
        protected bool isWaitRealTimeScale = false;   //! リアル時間で待機させる場合、時間加速の影響を受けるかどうか

        [SerializeField]
        [Range(0, EVENT_MAX_COUNT)]
        [Tooltip("同時再生可能なイベント数を設定してください。\nプレイ中の変更は反映されません。\n数が増えるほど負荷が増えるので、3～5辺りを推奨します。")]
        protected int eventMaxNumber = 5; // イベント最大再生数

        // ============================== システムメッセージ ==============================
        [Header("----- SystemMessage -----")]
        public const int SYS_MES_SP_DEFAULT = 0;
        /// <summary>
        /// Indexes into SystemMessageSprite, passed as _spriteKind to SetSystemMessage, so the
        /// array must hold at least that many sprites.
        /// </summary>
        public const int SYS_MES_SP_WINDOW = 1;
        [SerializeField]
        Sprite[] SystemMessageSprite;       // システムメッセージ背景
        [SerializeField]
        int SystemMessageDefFontSize = 42;  // システムメッセージフォントサイズデフォルト

        // ============================== 定数 ==============================
        public const int EVENT_MAX_COUNT = 30;          // イベント最大数
        /// <summary>
        /// Number of cached file slots. It is independent of eventMaxNumber, since one file can
        /// serve several event slots and a file stays open until its usage mask empties or it is
        /// released by name.
        /// </summary>
        public const int OPEN_EVENT_MAX_COUNT = 62;     // イベント総数
        /// <summary>
        /// Sizes ef and the scratch arrays; at 32 bits per int, ef holds flags 0 through 639.
        /// </summary>
        public const int EVENT_BOOL_LENGTH = 20;        // イベントフラグ数

        // ============================== 変数 ==============================
        protected int nowPlayingCount = 0;         // 再生中カウント
        /// <summary>
        /// The arrays from here to readPosition are parallel and indexed by event slot; the other
        /// entries of a slot only mean something while isEventActive is true for it.
        /// </summary>
        protected string[] eventerFileName;         // 各イベントファイル名
        protected string[] eventerEventerName;      // 各イベント先頭名
        protected bool[] isEventActive;             // そのイベントが動いているかの判定
        protected int[] blockNumber;                // 各ブロックの数
        /// <summary>
        /// Offsets of each block within eventerData, read from the event header; the jump,
        /// block-call and check-number opcodes load readPosition from here.
        /// </summary>
        protected int[][] blockAdress;              // 各ブロックの頭アドレス
        /// <summary>
        /// Each slot gets its own copy of its event's code, so the shared file buffer can be
        /// released without breaking a running event.
        /// </summary>
        protected byte[][] eventerData;             // 各イベントファイルのデータ
        /// <summary>
        /// Byte offset of the next opcode or operand in eventerData. Every ReadEvent on the playing
        /// slot advances it, and waiting handlers move it back.
        /// </summary>
        protected int[] readPosition;               // 各イベントの現在のアドレス
        /// <summary>
        /// A null or empty name marks a free file slot.
        /// </summary>
        string[] openFileName = new string[OPEN_EVENT_MAX_COUNT];
        protected byte[][] openFileData = new byte[OPEN_EVENT_MAX_COUNT][];
        /// <summary>
        /// For each file slot, a bitmask of the event slots using it: bit n stands for event slot
        /// n, and bit 31 for files opened through the public OpenEventFile overloads.
        /// </summary>
        int[] openFileUse = new int[OPEN_EVENT_MAX_COUNT];
        /// <summary>
        /// Return-address stack for block calls, 16 entries per slot, with subBlockDeep as the
        /// stack pointer.
        /// </summary>
        protected int[][] backupAddressFromSubEvent;// サブイベントからのアドレス保存
        protected int[] subBlockDeep;               // サブイベントの深さ
        /// <summary>
        /// Frames left for ms_EV_WAIT; zero means no wait is in progress, so the next visit reads a
        /// new count.
        /// </summary>
        protected int[] waitTimer;                  // 各イベントの待機タイマー
        /// <summary>
        /// Seconds to wait in ms_EV_WAIT_TIME. -1 means idle, and any value not above zero makes
        /// the next visit read a new duration.
        /// </summary>
        protected float[] waitRealTimer;            // 各イベントの待機実時間
        /// <summary>
        /// Time at which the current real-time wait began, on the clock chosen by
        /// IsWaitRealTimeScale.
        /// </summary>
        protected float[] waitRealTimerHold;        // 各イベントの時間保存用
        /// <summary>
        /// Scratch table that ms_EV_CHECK_NUMBER fills and discards within one call.
        /// </summary>
        protected byte[] jumpAdress;                // ジャンプアドレス
        /// <summary>
        /// Index into the check-number table, set from outside with SetJumpNumber before that
        /// opcode runs. It must be below the opcode's entry count, or the lookup throws.
        /// </summary>
        protected int jumpNumber;                   // ジャンプ番号
        /// <summary>
        /// Slot that ReadEvent, ReadEventString and every handler act on. Play sets it, so a
        /// handler called outside Play acts on whichever slot ran last.
        /// </summary>
        protected int playingNumber;                // 現在真に処理されているイベント
        /// <summary>
        /// Sub event state: -2 allows a new sub event, and a value of zero or more is the running
        /// sub event's slot. -1 makes later start-sub-event opcodes skip their operands. Init sets
        /// -2, while a finished sub event, a failed start and DeleteAllEventer leave -1.
        /// </summary>
        protected int nowSubEvent;                  // 現在立ち上がっているサブイベント
        [System.NonSerialized]
        public int[] ef = new int[EVENT_BOOL_LENGTH];   // イベントフラグ
        [System.NonSerialized]
        public int[] t = new int[5];                // ループ番号、再生数など
        [System.NonSerialized]
        public int[] f = new int[EVENT_BOOL_LENGTH];    // 進行フラグ
        // -- 仮置変数相当 --
        protected int[] exdata = new int[EVENT_BOOL_LENGTH];
        protected float[] exdataf = new float[EVENT_BOOL_LENGTH];
        protected string[] exmoji = new string[10];
        protected bool[] isex = new bool[EVENT_BOOL_LENGTH];
        int[] ex2 = new int[10];

        /// <summary>
        /// Output of GetEventerName: holds the last name read and keeps its old value when a read
        /// fails.
        /// </summary>
        protected string checkEventerName;          // 確認用イベント名

        /// <summary>
        /// Slot range [min, max) used by the scene overloads of SetEventer and DeleteAllEventer.
        /// SetUseEventNumber sets it; until then it is -1.
        /// </summary>
        protected int UseEventNumberMin = -1;
        protected int UseEventNumberMax = -1;

        UnityEngine.UI.Image sysMesTapWaitImage;
        /// <summary>
        /// Tap-wait marker of the system message window, looked up on first use and cached once
        /// found.
        /// </summary>
        UnityEngine.UI.Image SysMesWaitImage
        { get { if (sysMesTapWaitImage == null) sysMesTapWaitImage = SingletonMonoBehaviour<UIManager>.Instance.GetUIChild<UnityEngine.UI.Image>(UserUI.eUIKind.Canvas_SystemMessage, "Window/TapWait"); return sysMesTapWaitImage; } }

        //! @{ --- プロパティ ---
        public int EventMaxNumber
        {
            get { return eventMaxNumber; }
            // Changing this after Init leaves the arrays at their old size while loops use the new
            // bound, so it has to be set before Init runs.
            set { eventMaxNumber = value; }
        }
        public bool IsWaitRealTimeScale
        {
            set { isWaitRealTimeScale = value; }
            get { return isWaitRealTimeScale; }
        }
        protected int PrevEventNumber
        {
            // Raw opcode that Play read last, stored before its range is collapsed. The audio,
            // system message, fade, camera, telop and flash handlers use it to pick a sub-command,
            // such as 103 within the 100 group.
            set; get;
        }
        //! @}

		//! @{ --- 主に外部から ---
		public bool IsInputDisable {
			// Set by opcode 14 and cleared by opcode 15; Init clears it as well.
			set; get;
		} = false;  //! 入力禁止判定
        //! @}

        // ============================== Methods ==============================

        public abstract bool GameEvent(int _nowEvent);
        /// <summary>
        /// Receives a talk line's title and message from ms_EV_TALK, already resolved to strings.
        /// </summary>
        public abstract void EntryMessage(string _title, string _mes);

        /// <summary>
        /// 凄い当たり前な初期化メソッド。
        /// 継承先で Awake してしまうとおかしくなるので、
        /// 継承先から再度 Awake メソッドを使って初期化して下さい。
        /// </summary>
        protected void Awake()
        {
            // Registers this instance as the singleton before Init builds the slot arrays.
            this.CheckInstance();
            this.Init();
        }

        /// <summary>
        /// 初期化メソッド。
        /// </summary>
        protected void Init()
        {
            // ----- システムメッセージ -----
            this.InitSystemMessage();
            // Message and telop states are reset before the slot arrays, and both start with
            // click-to-close as their only wait option.
            this.InitTelop();
            //! @{
            this.jumpNumber = 0;
            this.nowPlayingCount = 0;
            // -2 lets the first start-sub-event opcode launch a sub event.
            this.nowSubEvent = -2;
            this.checkEventerName = string.Empty;
            // Every per-slot array takes its length from EventMaxNumber at this point.
            this.eventerFileName = new string[this.EventMaxNumber];
            this.eventerEventerName = new string[this.EventMaxNumber];
            this.isEventActive = new bool[this.EventMaxNumber];
            this.blockNumber = new int[this.EventMaxNumber];
            this.blockAdress = new int[this.EventMaxNumber][];
            this.eventerData = new byte[this.EventMaxNumber][];
            this.readPosition = new int[this.EventMaxNumber];
            this.backupAddressFromSubEvent = new int[this.EventMaxNumber][];
            for (int i = 0; i < this.EventMaxNumber; ++i)
            {
                // Fixed call depth: a seventeenth nested block call in one slot throws on the
                // push.
                this.backupAddressFromSubEvent[i] = new int[16];
            }
            this.subBlockDeep = new int[this.EventMaxNumber];
            this.waitTimer = new int[this.EventMaxNumber];
            this.waitRealTimer = new float[this.EventMaxNumber];
            for (int i = 0; i < this.EventMaxNumber; ++i)
            {
                // -1 marks each slot's real-time wait as idle.
                this.waitRealTimer[i] = -1f;
            }
            this.waitRealTimerHold = new float[this.EventMaxNumber];

            this.IsInputDisable = false;

            //! @}
            // 文字列
            this.eventStringData = new string[this.EventMaxNumber][];
        }

        /// <summary>
        /// Reads a signed 16-bit operand as fixed point with two decimals: bytes 0x00 0x96 give
        /// 150, so 1.5, and 0xFF 0x38 give -200, so -2.0.
        /// </summary>
        protected float GetReadEventFloatShort()
        {
            return (short)this.ReadEvent(2) * 0.01f;
        }

        /// <summary>
        /// _count is the number of decimal places, from 1 to 5: raw 25 with _count 1 gives 2.5. Any
        /// other count returns the raw integer.
        /// </summary>
        protected float GetReadEventFloatShort(int _count)
        {
            if (_count == 1)
            {
                return (short)this.ReadEvent(2) * 0.1f;
            }
            else if (_count == 2)
            {
                return (short)this.ReadEvent(2) * 0.01f;
            }
            else if (_count == 3)
            {
                return (short)this.ReadEvent(2) * 0.001f;
            }
            else if (_count == 4)
            {
                return (short)this.ReadEvent(2) * 0.0001f;
            }
            else if (_count == 5)
            {
                return (short)this.ReadEvent(2) * 0.00001f;
            }
            return (short)this.ReadEvent(2);
        }

        /// <summary>
        /// Four-byte form of the same two-decimal fixed point; very large raw values lose precision
        /// once scaled as float.
        /// </summary>
        protected float GetReadEventFloatInt()
        {
            return this.ReadEvent(4) * 0.01f;
        }

        /// <summary>
        /// Same decimal-place rule as the 16-bit overload, applied to a 4-byte operand.
        /// </summary>
        protected float GetReadEventFloatInt(int _count)
        {

            if (_count == 1)
            {
                return this.ReadEvent(4) * 0.1f;
            }
            else if (_count == 2)
            {
                return this.ReadEvent(4) * 0.01f;
            }
            else if (_count == 3)
            {
                return this.ReadEvent(4) * 0.001f;
            }
            else if (_count == 4)
            {
                return this.ReadEvent(4) * 0.0001f;
            }
            else if (_count == 5)
            {
                return this.ReadEvent(4) * 0.00001f;
            }
            //! @{
            return this.ReadEvent(4);
            //! @}
        }

        /// <summary>
        /// 値取得系メソッド
        /// </summary>
        public bool GetReadEventBool()
        {
            //! @{
            return (byte)this.ReadEvent(1) == 1;
            //! @}
        }

        // ================================ イベント内部使用方法 ================================

        //! 各EventMainProcから流れてくる
        protected void SetUseEventNumber(eSceneKind _e)
        {
            // Field events use slots 0 to 2 and battle events use slots 3 up to EventMaxNumber, so
            // these two scenes never take each other's slots. Other scenes use every slot.
            switch (_e)
            {
                case eSceneKind.Field:
                    this.UseEventNumberMin = 0;
                    this.UseEventNumberMax = 3;
                    break;
                case eSceneKind.Battle:
                    this.UseEventNumberMin = 3;
                    this.UseEventNumberMax = this.EventMaxNumber;
                    break;
                default:
                    this.UseEventNumberMin = 0;
                    this.UseEventNumberMax = this.EventMaxNumber;
                    break;
            }
        }
        //! @{ --- プロパティ関連 ---
        /// <summary>
        /// 終了するまで特定イベントを待機させる時、ループ中でイベントを戻すメソッド
        /// </summary>
        public void ReverseNowEvent(int _value)
        {
            // Acts on the slot Play is running: passing 2 makes the opcode just read run again on
            // the next Play.
            this.readPosition[this.playingNumber] -= _value;
        }
        //! @}

        //! @{ --- イベントシステムメッセージプロセス系 ---
        /// <summary>
        /// イベントファイル毎のメイン処理メソッド
        /// </summary>
        public virtual bool MainProc()
        {
            // ---------- SystemMessageProc ----------
            if (IsSysMesEvent)
            {
                // A message started by an event is driven by that event's own opcode 301, so here
                // it only blocks while the message is shown.
                if (IsSysMes)
                {
                    return false;
                }
            }
            else if (this.SystemMessageProc())
            {
                // A message set from outside has no opcode driving it, so this call advances it
                // and blocks until it closes.
                return false;
            }

            // ---------- TelopProc ----------
            if (IsTelopEvent)
            {
                if (IsTelop)
                {
                    return false;
                }
            }
            else if (this.TelopProc())
            {
                return false;
            }

            // Reached only when neither a system message nor a telop is pending.
            return true;
        }
        //! @}

        /// <summary>
        /// イベントファイルを開くメソッド
        /// </summary>
        /// <param name="_fileName"> 開くイベントファイル名 </param>
        /// <returns> EventFileNumber </returns>
        public virtual int OpenEventFile(string _fileName)
        {
            // Loads the named resource through HpLib_GSystem and registers it without checking
            // whether that name is already open.
            byte[] _buffer = SingletonMonoBehaviour<HpLib_GSystem>.Instance.GetLoadResourceBuffer(_fileName);
            return OpenEventFile(_fileName, _buffer);
        }
        public virtual int OpenEventFile(string _fileName, byte[] _buffer)
        {
            // Marks the file with bit 31. The mask DeleteEventer applies also clears bit 31, so
            // deleting any event slot whose lookup finds this file releases it unless other bits
            // remain.
            return OpenEventFile(_fileName, _buffer, 31);
        }
        int OpenEventFile(string _fileName, byte[] _buffer, int _eventNumber)
        {
            // Null or empty names are refused with -1 before any slot is touched.
            if (_fileName == null)
            {
                return -1;
            }
            if (_fileName.Equals(string.Empty))
            {
                return -1;
            }
            // Takes the first free file slot; its usage mask starts at zero because
            // ReleaseEventFile resets it.
            for (int i = 0; i < OPEN_EVENT_MAX_COUNT; i++)
            {
                if ((this.openFileName[i] == null) || (this.openFileName[i].Equals(string.Empty)))
                {
                    this.openFileName[i] = _fileName;
                    this.openFileData[i] = _buffer;
                    this.openFileUse[i] |= 1 << _eventNumber; //< 0b_( 使用フラグ:int > イベント使用判別 )
                    return i;
                }
            }
            // -1 when all OPEN_EVENT_MAX_COUNT slots are in use.
            return -1;
        }

        /// <summary>
        /// イベントファイルを閉じるメソッド
        /// </summary>
        public virtual void ReleaseEventFile(string _fileName)
        {
            // Releases only the first slot with this name, whatever its usage mask holds.
            for (int i = 0; i < OPEN_EVENT_MAX_COUNT; i++)
            {
                if (this.openFileName[i] == null)
                {
                    continue;
                }
                if (this.openFileName[i].Equals(_fileName))
                {
                    this.ReleaseEventFile(i);
                    break;
                }
            }
        }
        public virtual void ReleaseEventFile(int _fileNumber)
        {
            // Frees the slot outright. Event slots that already copied their code keep running,
            // since eventerData is separate.
            this.openFileName[_fileNumber] = null;
            this.openFileData[_fileNumber] = null;
            this.openFileUse[_fileNumber] = 0;
        }

        /// <summary>
        /// 指定ファイル名、データなすなら生み出す
        /// </summary>
        /// <param name="_fileName"> 開くイベントファイル名 </param>
        /// <returns> EventFileNumber </returns>
        protected virtual int GetEventFileData(string _fileName, int _eventNumber, bool _doMake)
        {
            // An already open slot is returned as is, and _eventNumber's bit is not added to its
            // mask; the bit is only set when the file is newly opened below.
            for (int i = 0; i < OPEN_EVENT_MAX_COUNT; i++)
            {
                if (this.openFileName[i] == null)
                {
                    continue;
                }
                if (this.openFileName[i].Equals(_fileName))
                {
                    return i;
                }
            }
            // With _doMake false, as DeleteEventer calls it, a file that is not open yields -1
            // instead of being loaded.
            if (!_doMake)
            {
                return -1;
            }
            byte[] _buffer = SingletonMonoBehaviour<HpLib_GSystem>.Instance.GetLoadResourceBuffer(_fileName);
            return OpenEventFile(_fileName, _buffer, _eventNumber);
        }

        /// <summary>
        /// 再生されているかを判定するメソッド
        /// </summary>
        public bool IsPlayingEventer(string _fileName, string _eventerName)
        {
            // Matches on both file name and event name, among active slots only.
            for (int i = 0; i < this.EventMaxNumber; ++i)
            {
                if (!this.isEventActive[i])
                {
                    continue;
                }
                if ((this.eventerFileName[i].Equals(_fileName)) && (this.eventerEventerName[i].Equals(_eventerName)))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Appends every event name in the file's header to _nameList, in header order, without
        /// starting any event.
        /// </summary>
        public void CreateEventNameList(string _fileName, List<string> _nameList)
        {
            int i, j;
            int k;

            for (i = 0; i < this.EventMaxNumber; ++i)
            {
                if (this.isEventActive[i])
                {
                    continue;
                }

                // Read _fileName .
                int bufferAddress = GetEventFileData(_fileName, i, true);
                // The first inactive slot only supplies the owner bit for opening the file, which
                // stays registered afterwards. If GetEventFileData returns -1 (empty name or no
                // free file slot), indexing with it throws.
                byte[] buffer = this.openFileData[bufferAddress];
                k = 0;

                // イベントの数を取得
                int eventerNameLength = (byte)SingletonMonoBehaviour<HpLib_GSystem>.Instance.ConnectRead(buffer, k, 1);
                // The header begins with a one-byte event count, followed by that many names, each
                // ending in '\n'.
                k++;

                // バッファからイベント名を順に取得
                for (j = 0; j < eventerNameLength; ++j)
                {
                    // バッファからイベント名を取得
                    k = this.GetEventerName(buffer, k);
                    _nameList.Add(this.checkEventerName);
                }
                
                // Runs at most once: if every slot is active, no names are added.
                break;

            }
        }

        //! @{ --- イベント行動プロセス系 ---

        //! @{ --- オーバーロードメソッド ---
        /// <summary>
        /// イベントを起動するメソッド
        /// </summary>
        /// <param name="_fileName"> 起動したいイベントファイル名 </param>
        /// <param name="_eventerName"> 起動したいイベント名称 </param>
        /// <returns> 起動に成功した場合、イベント配列番号を返す </returns>
        public virtual int SetEventer(string _fileName, string _eventerName)
        {
            // Tries only the first inactive slot. Returns its number on success, and -1 when the
            // name is not in the file, every slot is active, or reading the file throws.
            int i, j, k;
            int[] eventHeaderAddress = new int[5];
            try
            {
                for (i = 0; i < this.EventMaxNumber; ++i)
                {
                    if (this.isEventActive[i])
                    {
                        continue;
                    }

                    // Read _fileName .
                    // ヘッダーのオフセット情報を取得したいだけなので、無駄多いかも
                    int bufferAddress = GetEventFileData(_fileName, i, true);
                    // A -1 from GetEventFileData makes this index throw, and the catch below
                    // returns -1.
                    byte[] buffer = this.openFileData[bufferAddress];
                    this.eventerFileName[i] = _fileName;
                    this.eventerEventerName[i] = _eventerName;
                    k = 0;

                    // イベントの数を取得
                    int eventerNameLength = (byte)SingletonMonoBehaviour<HpLib_GSystem>.Instance.ConnectRead(buffer, k, 1);
                    // The count byte was read at offset 0; names start at offset 1.
                    k = 0;
                    k++;

                    // _eventerName をイベント名から検索
                    int jump = -1;
                    // There is no break on a match, because every name must be passed so that k
                    // ends after the name list, where the 6-byte header entries begin. With
                    // duplicate names the last match wins.
                    for (j = 0; j < eventerNameLength; ++j)
                    {
                        // バッファからイベント名を取得
                        k = this.GetEventerName(buffer, k);
                        if (_eventerName.Equals(this.checkEventerName))
                        {
                            //!< 該当イベント発見
                            jump = j;
                        }
                    }
                    if (jump < 0)
                    {
                        return -1;
                    }


                    // バッファからヘッダー情報を取得
                    k += 6 * jump;
                    // Entry number jump holds a 4-byte offset and a 2-byte size; with jump 2, the
                    // step above skipped 12 bytes to reach it.
                    eventHeaderAddress[1] = SingletonMonoBehaviour<HpLib_GSystem>.Instance.ConnectRead(buffer, k, 4);
                    k += 4;
                    eventHeaderAddress[2] = SingletonMonoBehaviour<HpLib_GSystem>.Instance.ConnectRead(buffer, k, 2) & 65535;
                    k += 2;
                    // eventHeaderAddress[0] is never assigned and stays 0, so these two steps
                    // return k to the end of the name list and then add the offset minus one.
                    // Names ending at 40 with offset 9 give 48.
                    k += 6 * eventHeaderAddress[0] - 6 * jump - 6;
                    k += eventHeaderAddress[1] - (1 + eventHeaderAddress[0] * 6);

                    // Block section: a 2-byte block count, one 2-byte address per block, then the
                    // code.
                    this.blockNumber[i] = SingletonMonoBehaviour<HpLib_GSystem>.Instance.ConnectRead(buffer, k, 2);
                    k += 2;
                    this.blockAdress[i] = null;
                    this.blockAdress[i] = new int[this.blockNumber[i]];
                    for (j = 0; j < this.blockNumber[i]; ++j)
                    {
                        // Block addresses are read as signed 16-bit offsets into the copied code.
                        this.blockAdress[i][j] = (short)SingletonMonoBehaviour<HpLib_GSystem>.Instance.ConnectRead(buffer, k, 2);
                        k += 2;
                    }
                    this.eventerData[i] = null;
                    // The entry's size also covers the block table: size 100 with 3 blocks leaves
                    // 100 - (2 + 6) = 92 code bytes.
                    this.eventerData[i] = new byte[eventHeaderAddress[2] - (2 + (2 * this.blockNumber[i]))];
                    Array.Copy(buffer, k, this.eventerData[i], 0, eventHeaderAddress[2] - (2 + (2 * this.blockNumber[i])));
                    this.readPosition[i] = 0;
                    this.subBlockDeep[i] = 0;

                    // Loads the slot's string table from the file's per-language string resource
                    // before the slot becomes active.
                    SetEventStringData(i, _fileName);
                    this.isEventActive[i] = true;

                    break;
                }
                // Reached only when the loop ran out of slots without breaking.
                if (i == this.EventMaxNumber)
                {
                    return -1;
                }
            }
            catch
            {
                // Any exception while reading the file, such as a buffer that is too short,
                // returns -1. The slot stays inactive because isEventActive is set last.
                return -1;
            }

            // イベント起動番号(任意)を返す
            return i;
        }
        /// <summary>
        /// Same parsing as the two-argument overload, limited to the slot range of scene _e; it
        /// also updates UseEventNumberMin and UseEventNumberMax.
        /// </summary>
        public virtual int SetEventer(string _fileName, string _eventerName, eSceneKind _e)
        {
            int i, j, k;
            int[] eventHeaderAddress = new int[5];

            this.SetUseEventNumber(_e);

            try
            {
                for (i = this.UseEventNumberMin; i < this.UseEventNumberMax; ++i)
                {
                    if (this.isEventActive[i])
                    {
                        continue;
                    }

                    // Read _fileName .
                    // ヘッダーのオフセット情報を取得したいだけなので、無駄多いかも
                    int bufferAddress = GetEventFileData(_fileName, i, true);
                    byte[] buffer = this.openFileData[bufferAddress];
                    this.eventerFileName[i] = _fileName;
                    this.eventerEventerName[i] = _eventerName;
                    k = 0;

                    // イベントの数を取得
                    int eventerNameLength = (byte)SingletonMonoBehaviour<HpLib_GSystem>.Instance.ConnectRead(buffer, k, 1);
                    k = 0;
                    k++;

                    // _eventerName をイベント名から検索
                    int jump = -1;
                    for (j = 0; j < eventerNameLength; ++j)
                    {
                        // バッファからイベント名を取得
                        k = this.GetEventerName(buffer, k);
                        if (_eventerName.Equals(this.checkEventerName))
                        {
                            //!< 該当イベント発見
                            jump = j;
                        }
                    }
                    if (jump < 0)
                    {
                        return -1;
                    }


                    // バッファからヘッダー情報を取得
                    k += 6 * jump;
                    eventHeaderAddress[1] = SingletonMonoBehaviour<HpLib_GSystem>.Instance.ConnectRead(buffer, k, 4);
                    k += 4;
                    eventHeaderAddress[2] = SingletonMonoBehaviour<HpLib_GSystem>.Instance.ConnectRead(buffer, k, 2) & 65535;
                    k += 2;
                    k += 6 * eventHeaderAddress[0] - 6 * jump - 6;
                    k += eventHeaderAddress[1] - (1 + eventHeaderAddress[0] * 6);

                    this.blockNumber[i] = SingletonMonoBehaviour<HpLib_GSystem>.Instance.ConnectRead(buffer, k, 2);
                    k += 2;
                    this.blockAdress[i] = null;
                    this.blockAdress[i] = new int[this.blockNumber[i]];
                    for (j = 0; j < this.blockNumber[i]; ++j)
                    {
                        this.blockAdress[i][j] = (short)SingletonMonoBehaviour<HpLib_GSystem>.Instance.ConnectRead(buffer, k, 2);
                        k += 2;
                    }
                    this.eventerData[i] = null;
                    this.eventerData[i] = new byte[eventHeaderAddress[2] - (2 + (2 * this.blockNumber[i]))];
                    Array.Copy(buffer, k, this.eventerData[i], 0, eventHeaderAddress[2] - (2 + (2 * this.blockNumber[i])));
                    this.readPosition[i] = 0;
                    this.subBlockDeep[i] = 0;

                    SetEventStringData(i, _fileName);
                    this.isEventActive[i] = true;

                    break;
                }
                // -1 when every slot in the scene's range is active.
                if (i == this.UseEventNumberMax)
                {
                    return -1;
                }
            }
            catch
            {
                return -1;
            }

            // イベント起動番号(任意)を返す
            return i;
        }

        #region ENABLE イベント内文字
        /// <summary>
        /// For each event slot, the strings that ReadEventString looks up by 1-based index;
        /// SetEventStringData builds them and DeleteEventer drops them.
        /// </summary>
        string[][] eventStringData;

        /// <summary>
        /// Builds the slot's string table from a resource whose name joins the ev_str_ prefix, the
        /// file name and the current language's event suffix.
        /// </summary>
        void SetEventStringData(int _index, string _fileName)
        {
            int i = 11;
            var gsys = SingletonMonoBehaviour<HpLib_GSystem>.Instance;
            var lang = SingletonMonoBehaviour<LocaleManager>.Instance.m_now_language;
            byte[] buffer = gsys.GetLoadResourceBuffer("ev_str_" + _fileName + lang.GetEventName());
            // The 4-byte string count sits at offset 11, and the strings start right after it, at
            // offset 15.
            int size = gsys.ConnectRead(buffer, i, 4);

            // For these particular file and language combinations, the count read from the
            // resource is replaced by a fixed count.
            if ((_fileName + lang.GetEventName()) == "ev_1_cn") size = 288;
            else if ((_fileName + lang.GetEventName()) == "ev_2_cn") size = 402;
            else if ((_fileName + lang.GetEventName()) == "ev_3_cn") size = 467;
            else if ((_fileName + lang.GetEventName()) == "ev_4_cn") size = 121;
            else if ((_fileName + lang.GetEventName()) == "ev_op_cn") size = 206;
            i += 4;
            eventStringData[_index] = new string[size];

            // Create character text string.
            int i2;
            // Delimiter is "\n".
            int counter = 0;
            int letter = 0;
            int ln = buffer.Length;
            bool isEnglish = lang == eLocaleLanguage.EN;
            try
            {
                // Splits the rest of the buffer on '\n': i marks where the current string starts,
                // and counter counts the bytes since then, newline included.
                for (i2 = i; i2 < ln; i2++)
                {
                    counter++;
                    // If last string is "\n"
                    if (buffer[i2] == '\n')
                    {
                        // counter of 1 means this newline came right after the previous one, which
                        // is an empty line.
                        if (counter <= 1)
                        {
                            eventStringData[_index][letter] = string.Empty;
                        }
                        else
                        {
                            try
                            {
                                // For the bytes A, B and a newline, counter reaches 3, and the two
                                // bytes before the newline are decoded as UTF-8.
                                eventStringData[_index][letter] = Encoding.UTF8.GetString(buffer, i, counter - 1);
                                if (isEnglish)
                                {
                                    // For English, the ideographic comma is replaced by an ASCII
                                    // comma.
                                    eventStringData[_index][letter] = eventStringData[_index][letter].Replace("、", ",");
                                }
                            }
                            catch (System.Exception ex)
                            {
                                // A string that fails to decode is stored as "-", and parsing goes
                                // on.
                                Debug.Log(ex);
                                eventStringData[_index][letter] = "-";
                            }
                        }
                        letter++;
                        // The next string starts after this newline; bytes after the last newline
                        // never become a string.
                        i = i2 + 1;
                        counter = 0;
                        continue;
                    }
                }
            }
            catch (System.Exception ex)
            {
                // More lines than the table size throw on the index and end parsing here; strings
                // already stored are kept.
                Debug.Log(ex);
            }
        }
        #endregion
        /// <summary>
        /// Reads one '\n'-ended name starting at _pos into checkEventerName and returns the offset
        /// just past the newline, where the next name begins.
        /// </summary>
        protected virtual int GetEventerName(byte[] _buffer, int _pos)
        {
            int count = 0;
            int length = 0;
            try
            {
                // Scans for the newline byte; count ends one past it.
                for (count = _pos; (Mathf.Abs(_buffer[count++] & 0xFF)) != 0x0A;) { }
                length = count - _pos - 1;

                checkEventerName =
                    SingletonMonoBehaviour<HpLib_GSystem>.Instance.ByteShiftJis(_buffer, _pos, length);
                byte[] encodeTempBuf = new byte[length];
                Array.Copy(_buffer, _pos, encodeTempBuf, 0, length);
                // GetEncodingString over the same bytes replaces the ByteShiftJis result above, so
                // only its decoding is kept.
                checkEventerName = HpLib_GSystem.GetEncodingString(encodeTempBuf);
            }
            catch { }
            // If no newline is found, the empty catch leaves checkEventerName unchanged and the
            // returned offset lies past the end of the buffer.
            return count;
        }

        /// <summary>
        /// Eventerの削除メソッド
        /// </summary>
        public virtual void DeleteAllEventer()
        {
            // Sets -1, so later start-sub-event opcodes skip their operands until Init restores
            // -2.
            this.nowSubEvent = -1;
            for (int i = 0; i < this.EventMaxNumber; ++i)
            {
                this.DeleteEventer(i);
            }
        }

        public virtual void DeleteAllEventer(eSceneKind _e)
        {

            // Clears only the scene's slot range and leaves nowSubEvent as it is.
            this.SetUseEventNumber(_e);

            for (int i = this.UseEventNumberMin; i < this.UseEventNumberMax; ++i)
            {
                this.DeleteEventer(i);
            }
        }
        /// <summary>
        /// Clears the slot and drops its claim on its file. It also works on a slot that never ran,
        /// because a null file name matches no open file.
        /// </summary>
        public virtual void DeleteEventer(int _evtNumber)
        {
            this.blockNumber[_evtNumber] = 0;
            this.blockAdress[_evtNumber] = null;
            this.eventerData[_evtNumber] = null;
            this.isEventActive[_evtNumber] = false;

            eventStringData[_evtNumber] = null;
            // Looks the file up without loading it; -1 means the file was already released.
            int fileNumber = GetEventFileData(eventerFileName[_evtNumber], _evtNumber, false);
            if (fileNumber >= 0)
            {
                // int.MaxValue ^ bit clears this slot's bit and bit 31 together: slot 2 on a mask
                // of 0b100 gives 0, which releases the file.
                this.openFileUse[fileNumber] &= int.MaxValue ^ (1 << _evtNumber);
                if (this.openFileUse[fileNumber] == 0)
                {
                    ReleaseEventFile(fileNumber);
                }
            }
        }
        public virtual string GetFileName(int _num)
        {
            return this.eventerFileName[_num];
        }
        public virtual string GetEventerName(int _num)
        {
            return this.eventerEventerName[_num];
        }

        /// <summary>
        /// バッファ読み出しメソッド
        /// </summary>
        /// <param name="_readByte"> 読み出すデータのバイトサイズ </param>
        public virtual int ReadEvent(int _readByte)
        {
            // Reads _readByte bytes big-endian from the playing slot and advances its position by
            // that many. Bytes 0x01 0x2C give 300. Callers cast 2-byte reads to short to get the
            // sign, so 0xFF 0xFE give 65534 here and -2 after the cast.
            int isRead = 0;
            for (int i = 0; i < _readByte; ++i)
            {
                isRead <<= 8;
                isRead |= this.eventerData[this.playingNumber][this.readPosition[this.playingNumber] + i]
                    & 0xFF;
            }
            this.readPosition[this.playingNumber] += _readByte;

            return isRead;
        }
        public virtual void ReadBuffer(byte[] _dst, int _pos, int _length)
        {
            // Copies raw bytes from the playing slot's code into _dst and advances past them.
            Array.Copy(this.eventerData[this.playingNumber], this.readPosition[this.playingNumber], _dst, _pos, _length);
            this.readPosition[this.playingNumber] += _length;
        }
        string readEventStringBuf;
        public string ReadEventString()
        {
            // The operand is a 1-based string index: 1 returns the slot's first string, and 0 is
            // out of range and throws.
            readEventStringBuf = eventStringData[playingNumber][ReadEvent(2) - 1];
            return readEventStringBuf;
        }

        /// <summary>
        /// イベントを一斉起動させるメソッド
        /// </summary>
        /// <returns> 動かしたイベント数を返す </returns>
        public virtual int PlayAll()
        {
            // Runs every active slot once, skipping none.
            return this.PlayAll(0);
        }
        //! @}

        //! @{ --- 
        public virtual int PlayAll(int _stopFlag)
        {
            int i;

            int count = 0;
            for (i = 0; i < this.EventMaxNumber; ++i)
            {
                // Bit i of _stopFlag skips slot i, so 0b101 skips slots 0 and 2. Slots are checked
                // in rising order as the loop reaches them, so an event started in a higher slot
                // during this pass also runs in it.
                if ((this.isEventActive[i]) && ((_stopFlag & (1 << i)) == 0))
                {

                    this.Play(i);

                    ++count;
                }
            }
            return count;
        }
        public virtual int GetPlayingCount()
        {
            // Recounts the active slots on every call and caches the result in nowPlayingCount.
            this.nowPlayingCount = 0;
            for (int i = 0; i < this.EventMaxNumber; ++i)
            {
                if (this.isEventActive[i])
                {
                    ++this.nowPlayingCount;
                }
            }
            return this.nowPlayingCount;
        }
        //! @}

        //! @{ --- 個別演奏系 ---
        /// <summary>
        /// 一個、貼りを実行するメソッド
        /// </summary>
        /// <param name="_evtNumber"> 再生インスタンスの番号 </param>
        /// <returns> ブロックが終了していたら True を返す </returns>
        public virtual bool Play(int _evtNumber)
        {
            // Runs one slot for one turn, reading opcodes until a handler returns true. Returns
            // false only for an inactive slot.
            int i = 0;

            if (!this.isEventActive[_evtNumber])
            {
                return false;
            }

            // Every read and handler below uses this slot until the next Play.
            this.playingNumber = _evtNumber;


            // Inside this loop, continue reads the next opcode in the same call, while reaching
            // the break after the switch ends this slot's turn.
            do
            {
                // Opcodes are signed 16-bit, and the raw value is kept in PrevEventNumber before
                // ranges are collapsed.
                i = (short)this.ReadEvent(2);
                PrevEventNumber = i;

                // Collapses each extension range to its base code, so 103 becomes 100 and 951
                // becomes 950. Other values keep their raw value, so unhandled ones such as 16 or
                // 500 reach GameEvent.
                if ((100 <= i) && (i < 200))
                {
                    i = 100;
                }
                else if ((200 <= i) && (i < 300))
                {
                    i = 200;
                }
                else if ((300 <= i) && (i < 350))
                {
                    i = 300;
                }
                else if ((350 <= i) && (i < 400))
                {
                    i = 350;
                }
                else if ((400 <= i) && (i < 500))
                {
                    i = 400;
                }
                else if ((900 <= i) && (i < 950))
                {
                    i = 900;
                }
                else if ((950 <= i) && (i < 1000))
                {
                    i = 950;
                }
                switch (i)
                {
                    // Opcode 0 does nothing but end the slot's turn.
                    case 0:
                        break; // 無イベント

                    case 1:
                        if (!this.ms_EV_FINISH()) { continue; }
                        break;
                    case 2:
                        if (!this.ms_EV_JUMP()) { continue; }
                        break;
                    case 3:
                        if (!this.ms_EV_CALL_BLOCK()) { continue; }
                        break;
                    case 4:
                        if (!this.ms_EV_BACK_BLOCK()) { continue; }
                        break;

                    case 6:
                        if (!this.ms_EV_START_EVENT()) { continue; }
                        break;
                    case 7:
                        if (!this.ms_EV_CHANGE_EVENT()) { continue; }
                        break;
                    case 8:
                        if (!this.ms_EV_START_SUB_EVENT()) { continue; }
                        break;
                    case 9:
                        if (!this.ms_EV_WAIT()) { continue; }
                        break;
                    case 10:
                        if (!this.ms_EV_WAIT_TIME()) { continue; }
                        break;
                    case 11:
                        // The operand is the flag number, in the range 0 to 639.
                        this.exdata[0] = (short)this.ReadEvent(2);
                        if (!this.ms_EV_EF_ON(exdata[0])) { continue; }
                        break;
                    case 12:
                        this.exdata[0] = (short)this.ReadEvent(2);
                        if (!this.ms_EV_EF_OFF(exdata[0])) { continue; }
                        break;
                    // Opcode 5 jumps through a block table chosen by jumpNumber.
                    case 5:
                        if (!this.ms_EV_CHECK_NUMBER()) { continue; }
                        break;

                    //! @{ --- イベントキー拒否 -----
                    case 14:
                        // 14 and 15 take no operands; each sets or clears IsInputDisable and ends
                        // the turn.
                        this.IsInputDisable = true;
                        break;
                    case 15:
                        this.IsInputDisable = false;
                        break;
                    //! @}
                    case 13:
                        if (!this.ms_EV_TALK()) { continue; }
                        break;
                    //! @{ --- イベント拡張 ---
                    case 100:
                        if (!this.PlayEventBGM()) { continue; }
                        break;
                    case 200:
                        if (!this.PlayEventSE()) { continue; }
                        break;
                    case 300:
                        if (!this.PlayEventSystemMessage()) { continue; }
                        break;
                    case 350:
                        if (!this.PlayEventFade()) { continue; }
                        break;
                    case 400:
                        if (!this.PlayEventCamera()) { continue; }
                        break;
                    case 900:
                        if (!this.PlayEventTelop()) { continue; }
                        break;
                    case 950:
                        if (!this.PlayEventFlash()) { continue; }
                        break;
                    // Handler contract: return false to keep reading in this turn, or true to end
                    // it.
                    default:
                        if (!this.GameEvent(i)) { continue; }
                        break;
                }
                break;

            } while (true);
            //! @} -- イベント拡張 --

            return true;
        }
        /// <summary>
        /// Operands are two string indices, title first and message second.
        /// </summary>
        public virtual bool ms_EV_TALK()
        {
            this.exmoji[0] = this.ReadEventString();
            this.exmoji[1] = this.ReadEventString();
            return this.ms_EV_TALK(this.exmoji[0], this.exmoji[1]);
        }
        public virtual bool ms_EV_TALK(string _title, string _mes)
        {
            EntryMessage(_title, _mes);
            return true;
        }
        public virtual bool ms_EV_FINISH()
        {
            // If the finishing slot is the sub event, -1 blocks later start-sub-event opcodes. The
            // slot is then deleted and the turn ends.
            if (this.playingNumber == this.nowSubEvent)
            {
                this.nowSubEvent = -1 ;
            }
            this.DeleteEventer(this.playingNumber);
            return true;
        }
        /// <summary>
        /// Jumps to block _jump when CheckFlag(_flag) holds and otherwise falls through. It always
        /// returns false, so reading continues at the new or next position.
        /// </summary>
        public virtual bool ms_EV_JUMP(int _jump, int _flag)
        {
            if (CheckFlag(_flag))
            {
                readPosition[playingNumber] = blockAdress[playingNumber][_jump];
            }

            return false;
        }
        /// <summary>
        /// Operands are a 1-byte block number and a 2-byte flag condition; flag 0 always calls.
        /// </summary>
        public virtual bool ms_EV_CALL_BLOCK()
        {
            this.exdata[0] = (byte)this.ReadEvent(1);
            this.exdata[1] = (short)this.ReadEvent(2);
            if ((this.exdata[1] == 0) || (this.CheckFlag(this.exdata[1])))
            {
                // Pushes the position after the operands, so a later back-block resumes right
                // after this call.
                this.backupAddressFromSubEvent[this.playingNumber][this.subBlockDeep[this.playingNumber]] = this.readPosition[this.playingNumber];
                ++this.subBlockDeep[this.playingNumber];
                this.readPosition[this.playingNumber] = this.blockAdress[this.playingNumber][this.exdata[0]];
            }
            return false;
        }
        /// <summary>
        /// Pops a return address; with an empty stack it restarts the slot's code from offset 0.
        /// </summary>
        public virtual bool ms_EV_BACK_BLOCK()
        {
            if (this.subBlockDeep[this.playingNumber] <= 0)
            {
                this.readPosition[this.playingNumber] = 0;
                return false;
            }
            --this.subBlockDeep[this.playingNumber];
            this.readPosition[this.playingNumber] = this.backupAddressFromSubEvent[this.playingNumber][this.subBlockDeep[this.playingNumber]];
            return false;
        }
        public virtual int GetDeep(int _evtNumber)
        {
            return this.subBlockDeep[_evtNumber];
        }
        /// <summary>
        /// Starts another event unless _checkFlag is nonzero and CheckFlag fails; an empty file
        /// name means the playing slot's own file. Returns the new slot or -1.
        /// </summary>
        public int StartSetEventer(string _fileName, string _jumpEventerName, int _checkFlag)
        {
            if (_checkFlag != 0)
            {
                if (!this.CheckFlag(_checkFlag))
                {
                    return -1;
                }
            }
            if (_fileName.Equals(string.Empty))
            {
                _fileName = this.eventerFileName[this.playingNumber];
            }
            return this.SetEventer(_fileName, _jumpEventerName);
        }
        /// <summary>
        /// Operands are the file string, the event string and a flag. The new slot's number is
        /// dropped and reading continues.
        /// </summary>
        public virtual bool ms_EV_START_EVENT()
        {
            this.exmoji[0] = this.ReadEventString();
            this.exmoji[1] = this.ReadEventString();
            this.exdata[0] = (short)this.ReadEvent(2);
            this.StartSetEventer(this.exmoji[0], this.exmoji[1], exdata[0]);
            return false;
        }
        /// <summary>
        /// Starts the named event, deletes the playing slot and ends the turn. If this slot was the
        /// sub event, the new slot, or -1 on failure, becomes the sub event.
        /// </summary>
        public virtual bool ms_EV_CHANGE_EVENT()
        {
            this.exmoji[0] = this.ReadEventString();
            this.exmoji[1] = this.ReadEventString();
            this.exdata[0] = (short)this.ReadEvent(2);
            int next = this.StartSetEventer(this.exmoji[0], this.exmoji[1], exdata[0]);
            if (this.nowSubEvent == this.playingNumber)
            {
                this.nowSubEvent = next;
            }
            this.DeleteEventer(this.playingNumber);
            return true;
        }
        public virtual bool ms_EV_START_SUB_EVENT()
        {
            if (this.nowSubEvent >= 0)
            {
                // While a sub event runs, stepping back over the opcode makes it repeat next turn;
                // no operands have been read yet in this branch.
                this.readPosition[this.playingNumber] -= 2;
                return true;
            }
            else if (this.nowSubEvent == -1)
            {
                // In state -1 the operands are read and discarded, so the position stays aligned
                // with the next opcode.
                this.ReadEventString();
                this.ReadEventString();
                this.ReadEvent(2);
                return false;
            }
            else
            {
                this.exmoji[0] = this.ReadEventString();
                this.exmoji[1] = this.ReadEventString();
                this.exdata[0] = (short)this.ReadEvent(2);
                // In state -2 this starts the sub event; a failed start stores -1.
                this.nowSubEvent = this.StartSetEventer(this.exmoji[0], this.exmoji[1], exdata[0]);
                return false;
            }
        }
        /// <summary>
        /// Counts frames: with operand 3, the first visit loads 3, and the next three visits count
        /// 2, 1 and 0, with the last one moving past the operand. An operand of zero or less is
        /// reloaded on every visit. Every visit ends the turn.
        /// </summary>
        public virtual bool ms_EV_WAIT()
        {
            if (this.waitTimer[this.playingNumber] > 0)
            {
                --this.waitTimer[this.playingNumber];
                if (this.waitTimer[this.playingNumber] <= 0)
                {
                    // +2 skips the operand, and returning before the shared rewind leaves the
                    // position on the next opcode.
                    this.readPosition[this.playingNumber] += 2;
                    return true;
                }
            }
            else
            {
                // Loading the operand moved the position 2 bytes forward; this rewind and the one
                // below return it to the opcode, so the next turn comes back here.
                this.waitTimer[this.playingNumber] = (short)this.ReadEvent(2);
                this.readPosition[this.playingNumber] -= 2;
            }
            this.readPosition[this.playingNumber] -= 2;
            return true;
        }
        /// <summary>
        /// Waits in seconds: operand 150 gives 1.5 s, measured from the first visit on the clock
        /// chosen by IsWaitRealTimeScale. Like ms_EV_WAIT, it rewinds to its own opcode each turn
        /// until the time is up, and an operand of zero or less is reloaded every turn.
        /// </summary>
        public virtual bool ms_EV_WAIT_TIME()
        {
            if (this.waitRealTimer[this.playingNumber] > 0f)
            {

                float checkTime;
                if (this.IsWaitRealTimeScale)
                {
                    checkTime = Time.time;
                }
                else
                {
                    checkTime = Time.unscaledTime;
                }

                if (checkTime - this.waitRealTimerHold[this.playingNumber] >= this.waitRealTimer[this.playingNumber])
                {
                    // -1 returns the slot to idle, so its next wait reads a fresh duration.
                    this.waitRealTimer[this.playingNumber] = -1f;
                    this.readPosition[this.playingNumber] += 2;

                    return true;
                }
            }
            else
            {
                this.waitRealTimer[this.playingNumber] = this.GetReadEventFloatShort(2);
                this.readPosition[this.playingNumber] -= 2;
                if (this.IsWaitRealTimeScale)
                {
                    this.waitRealTimerHold[this.playingNumber] = Time.time;
                }
                else
                {
                    this.waitRealTimerHold[this.playingNumber] = Time.unscaledTime;
                }
            }

            this.readPosition[this.playingNumber] -= 2;
            return true;
        }

        /// <summary>
        /// フラグ操作系メソッド
        /// </summary>
        /// <param name="_num"> フラグ番号 </param>
        public virtual bool ms_EV_EF_ON(int _num)
        {
            // Flag 37 sets bit 5 of ef[1].
            this.ef[_num >> 5] |= (1 << (_num & 31));
            return false;
        }
        public virtual bool ms_EV_EF_OFF(int _num)
        {
            // Clears the same bit; unchecked lets the all-ones mask be stored as an int.
            this.ef[_num >> 5] &= unchecked((int)(uint.MaxValue ^ (1 << (_num & 31))));
            return false;
        }
        /// <summary>
        /// Operands are a count n and n one-byte block numbers, and the jump goes to the block at
        /// entry jumpNumber. With entries 4, 7 and 2 and jumpNumber 1, it jumps to block 7.
        /// </summary>
        public virtual bool ms_EV_CHECK_NUMBER()
        {
            int i;
            int n = (short)this.ReadEvent(2);
            this.jumpAdress = new byte[n];
            for (i = 0; i < n; ++i)
            {
                this.jumpAdress[i] = (byte)this.ReadEvent(1);
            }
            this.readPosition[this.playingNumber] = this.blockAdress[this.playingNumber][this.jumpAdress[jumpNumber] & 0xFF];
            this.jumpAdress = null;
            return false;
        }
        public virtual void SetJumpNumber(int _number)
        {
            this.jumpNumber = _number;
        }
        /// <summary>
        /// 0 is always true. A positive n is true when flag n is set, and a negative n is true when
        /// flag -n is clear, so -37 holds while bit 5 of ef[1] is 0.
        /// </summary>
        public virtual bool CheckFlag(int _num)
        {
            if (_num == 0)
            {
                return true;
            }
            if (_num > 0)
            {
                if ((this.ef[_num >> 5] & (1 << (_num & 31))) != 0)
                {
                    return true;
                }
                return false;
            }
            _num *= -1;
            if ((this.ef[_num >> 5] & (1 << (_num & 31))) != 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 新起動、名前一致検索系メソッド
        /// </summary>
        public bool ms_EV_CALL_EVENT()
        {
            // Starts an event from the playing slot's own file; returns true, which ends the turn,
            // only when the start fails.
            this.exmoji[1] = this.ReadEventString();
            this.exdata[0] = (short)this.ReadEvent(2);
            if (this.StartSetEventer(string.Empty, this.exmoji[1], this.exdata[0]) < 0)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// While a sub event runs, it moves back 2 bytes and returns true, so this operand-less
        /// opcode repeats; it returns false once nowSubEvent is negative.
        /// </summary>
        public bool ms_EV_WAIT_SUB_EVENT()
        {
            if (this.nowSubEvent >= 0)
            {
                this.readPosition[this.playingNumber] -= 2;
            }
            else
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// ジャンプメソッド
        /// </summary>
        /// <returns> 使われていない仕様 </returns>
        public bool ms_EV_JUMP()
        {
            // Operands are a 1-byte block number and a 2-byte flag condition, as in
            // ms_EV_JUMP(int, int).
            this.exdata[0] = (byte)this.ReadEvent(1);
            this.exdata[1] = (short)this.ReadEvent(2);

            return this.ms_EV_JUMP(this.exdata[0], this.exdata[1]);
        }
        #region ENABLE BGM
        /// <summary>
        /// Every code from 100 to 199 ends the turn. Codes with no case read no operands, so the
        /// script must not give them any.
        /// </summary>
        public bool PlayEventBGM()
        {
            switch (this.PrevEventNumber)
            {
                case 100: // 通常再生
                    // Ids not defined in eBgmName are read but ignored.
                    exdata[0] = (short)ReadEvent(2);
                    if (Util.IsEnumDefined<eBgmName>(exdata[0]))
                    {
                        SingletonMonoBehaviour<AudioManager>.Instance.PlayBgm(((eBgmName)exdata[0]).GetName(), -1f, -1f);
                    }
                    break;
                // Operands are an id followed by two values with two decimals each.
                case 101: // フェードイン指定再生
                    exdata[0] = (short)this.ReadEvent(2);
                    exdataf[0] = this.GetReadEventFloatShort(2);
                    exdataf[1] = this.GetReadEventFloatShort(2);
                    if (Util.IsEnumDefined<eBgmName>(exdata[0]))
                    {
                        SingletonMonoBehaviour<AudioManager>.Instance.PlayBgm(((eBgmName)exdata[0]).GetName(), exdataf[0], exdataf[1]);
                    }
                    break;
                case 102: // BGMボリューム変更
                    SingletonMonoBehaviour<AudioManager>.Instance.ChangeBgmVolume(this.GetReadEventFloatShort());
                    break;
                case 103: // ミュート開始
                    SingletonMonoBehaviour<AudioManager>.Instance.IsBgmMute = true;
                    break;
                case 104: // ミュート解除
                    SingletonMonoBehaviour<AudioManager>.Instance.IsBgmMute = false;
                    break;
                case 105:// 再生停止
                    SingletonMonoBehaviour<AudioManager>.Instance.StopBgm();
                    break;
                case 106: // フェードアウト開始
                    SingletonMonoBehaviour<AudioManager>.Instance.FadeOutBgm(GetReadEventFloatShort(), -1f);
                    break;
                case 107: // 任意読み込み
                    exdata[0] = (short)ReadEvent(2);
                    if (Util.IsEnumDefined<eBgmName>(exdata[0]))
                    {
                        SingletonMonoBehaviour<AudioManager>.Instance.LoadBgm(((eBgmName)exdata[0]).GetName());
                    }
                    break;
                case 108: // 任意読み込み(複数)

                    List<string> soundNames = new List<string>();
                    while (true)
                    {
                        // The id list ends at the first negative id; undefined ids are consumed
                        // and skipped.
                        exdata[0] = (short)ReadEvent(2);
                        if (exdata[0] < 0)
                            break;

                        if (Util.IsEnumDefined<eBgmName>(exdata[0]))
                        {
                            soundNames.Add(((eBgmName)exdata[0]).GetName());
                        }
                    }
                    SingletonMonoBehaviour<AudioManager>.Instance.LoadBgm(soundNames.ToArray(), false);
                    break;
                case 109: // 任意読み込み最大値指定

                    SingletonMonoBehaviour<AudioManager>.Instance.LoadBgmMaxCount = (short)ReadEvent(2);
                    break;
                case 110: // 任意削除系
                    SingletonMonoBehaviour<AudioManager>.Instance.DeleteBgm((short)ReadEvent(2));
                    break;
                case 111:
                    SingletonMonoBehaviour<AudioManager>.Instance.ResetBgm();
                    break;
                default:
                    break;
            }

            return true;
        }
        #endregion
        #region ENABLE SE
        /// <summary>
        /// Same layout as PlayEventBGM for the 200 group; plain playback passes 0 as the second
        /// value.
        /// </summary>
        public bool PlayEventSE()
        {
            switch (this.PrevEventNumber)
            {
                case 200: // SE再生
                    exdata[0] = (short)ReadEvent(2);
                    if (Util.IsEnumDefined<eSeName>(exdata[0]))
                    {
                        SingletonMonoBehaviour<AudioManager>.Instance.PlaySe(((eSeName)exdata[0]).GetName(), 0f);
                    }
                    break;
                case 201: // フェードイン指定再生
                    exdata[0] = (short)ReadEvent(2);
                    exdataf[0] = GetReadEventFloatShort(2);
                    if (Util.IsEnumDefined<eSeName>(exdata[0]))
                    {
                        SingletonMonoBehaviour<AudioManager>.Instance.PlaySe(((eSeName)exdata[0]).GetName(), exdataf[0]);
                    }
                    break;
                case 202: // SEボリューム変更
                    SingletonMonoBehaviour<AudioManager>.Instance.ChangeSeVolume(this.GetReadEventFloatShort());
                    break;
                case 203: // ミュート開始
                    SingletonMonoBehaviour<AudioManager>.Instance.IsSeMute = true;
                    break;
                case 204: // ミュート解除
                    SingletonMonoBehaviour<AudioManager>.Instance.IsSeMute = false;
                    break;
                case 205:
                    exdata[0] = (short)ReadEvent(2);
                    if (Util.IsEnumDefined<eSeName>(exdata[0]))
                    {
                        SingletonMonoBehaviour<AudioManager>.Instance.LoadSe(((eSeName)exdata[0]).GetName());
                    }
                    break;
                case 206: // 任意読み込み(複数)

                    List<string> soundNames = new List<string>();
                    while (true)
                    {
                        exdata[0] = (short)ReadEvent(2);
                        if (exdata[0] < 0)
                            break;

                        if (Util.IsEnumDefined<eSeName>(exdata[0]))
                        {
                            soundNames.Add(((eSeName)exdata[0]).GetName());
                        }
                    }
                    SingletonMonoBehaviour<AudioManager>.Instance.LoadSe(soundNames.ToArray(), false);
                    break;
                case 207: // 任意読み込み最大値指定

                    SingletonMonoBehaviour<AudioManager>.Instance.LoadSeMaxCount = (short)ReadEvent(2);
                    break;
                case 208: // 任意削除系
                    SingletonMonoBehaviour<AudioManager>.Instance.DeleteSe((short)ReadEvent(2));
                    break;
                case 209:
                    SingletonMonoBehaviour<AudioManager>.Instance.ResetSe();
                    break;
                default:
                    break;
            }

            return true;
        }
        #endregion
        #region ENABLE システムメッセージ
        /// <summary>
        /// True from SetSystemMessage until SystemMessageProc closes the message.
        /// </summary>
        public bool IsSysMes
        {
            set; get;
        }
        /// <summary>
        /// True when an event opcode set the message, so waiting rewinds that event's position.
        /// False when it was set from outside, in which case MainProc drives it.
        /// </summary>
        bool IsSysMesEvent
        {
            set; get;
        }
        /// <summary>
        /// Minimum time on screen, 0.5 s from Init, during which input cannot close the message.
        /// </summary>
        float SysMesWaitTime
        {
            set; get;
        }
        float SysMesWaitTimeSave
        {
            set; get;
        }
        /// <summary>
        /// Bit 0 closes on a click, bit 1 on a touch end, and bit 2 after SysMesWaitOptionValue
        /// seconds. The A and B keys close the message under bit 0 or bit 1.
        /// </summary>
        int SysMesWaitOption
        {
            set; get;
        }
        float SysMesWaitOptionValue
        {
            set; get;
        }
        bool IsSysMesTapWait
        {
            set; get;
        }

        public void InitSystemMessage()
        {
            this.IsSysMes = false;
            this.IsSysMesEvent = false;
            this.SysMesWaitTime = 0.5f;
            this.SysMesWaitTimeSave = 0;

            this.InitSystemMessageWaitOption();
            this.IsSysMesTapWait = false;
        }

        public void InitSystemMessageWaitOption()
        {
            // Resets to click-only, with no timeout.
            this.SysMesWaitOption = 0b_1;
            this.SysMesWaitOptionValue = 0;
        }
        /// <summary>
        /// A positive n sets bit n - 1 and a negative n clears bit -n - 1. Option 3, or -3 after
        /// negation, also stores _value, so (3, 2.0) adds a 2 s timeout to click closing.
        /// </summary>
        public void SetSystemMessageWaitOption(int _option, float _value)
        {
            if (_option > 0)
            {
                this.SysMesWaitOption |= (1 << (_option - 1));
            }
            else if (_option < 0)
            {
                _option *= -1;
                // The mask keeps only the low 16 bits.
                this.SysMesWaitOption &= (0b_1111_1111_1111_1111 ^ (1 << (_option - 1)));
            }
            if (_option == 3)
            {
                this.SysMesWaitOptionValue = _value;
            }
        }
        /// <summary>
        /// 300 shows a string, 301 waits for it to close and 302 changes the wait options; all
        /// three end the turn.
        /// </summary>
        public bool PlayEventSystemMessage()
        {
            switch (this.PrevEventNumber)
            {
                case 300: // システムメッセージセット
                    string _text = ReadEventString();
                    // The message is event-owned and not backdated, so the 0.5 s input lock starts
                    // now.
                    SetSystemMessage(true, _text, true, 0f);
                    break;

                case 301: // システムメッセージ待機・終了
                    // Repeats through the rewind inside SystemMessageProc until the message
                    // closes; 301 has no operands, so the 2-byte rewind lands on its opcode.
                    this.SystemMessageProc();
                    break;

                case 302:
                    // Reads the option as a signed 16-bit value and the value with one decimal,
                    // even when the option does not use it: raw 25 is 2.5 s.
                    this.SetSystemMessageWaitOption((short)this.ReadEvent(2), this.GetReadEventFloatShort(1));
                    break;
                default:
                    break;
            }

            return true;
        }
        /// <summary>
        /// Resets the wait options to click-only, so a script has to send 302 after 300 to change
        /// them.
        /// </summary>
        public void SetSystemMessage(bool _isEvent, string _str, bool _isActive, float _time = 0f, int _spriteKind = SYS_MES_SP_DEFAULT, int _fontSize = -1)
        {

            this.IsSysMes = true;
            this.IsSysMesEvent = _isEvent;
            this.InitSystemMessageWaitOption();
            if (_fontSize == -1)
            {
                SingletonMonoBehaviour<UIManager>.Instance.SetSystemMessage(_str, _isActive, this.SystemMessageSprite[_spriteKind], SystemMessageDefFontSize);
            }
            else
            {
                SingletonMonoBehaviour<UIManager>.Instance.SetSystemMessage(_str, _isActive, this.SystemMessageSprite[_spriteKind], _fontSize);
            }
            // _time backdates the start: with _time 0.3, the 0.5 s input lock ends after 0.2 s,
            // and a bit 2 timeout also counts from the backdated start.
            this.SysMesWaitTimeSave = Time.time - _time;
            this.IsSysMesTapWait = false;
            this.SysMesWaitImage.gameObject.SetActive(false);
        }

        /// <summary>
        /// Returns true while the message stays up, and false once it closes or when none is shown.
        /// </summary>
        public bool SystemMessageProc()
        {
            if (this.IsSysMes == false)
            {
                return false;
            }
            // During the minimum time on screen, input is not checked.
            if (Time.time - this.SysMesWaitTimeSave <= this.SysMesWaitTime)
            {
                if (this.IsSysMesEvent)
                {
                    // Only event-owned messages rewind, back onto opcode 301.
                    this.readPosition[this.playingNumber] -= 2;
                }
                return true;
            }

            bool isExit = false;
            // The first input-wait pass shows the tap marker; IsSysMesTapWait stops bits 0 and 1
            // from showing it twice.
            if ((this.SysMesWaitOption & (1)) > 0)
            {
                if (!this.IsSysMesTapWait)
                {
                    this.IsSysMesTapWait = true;
                    this.SysMesWaitImage.gameObject.SetActive(true);
                }
                isExit = SingletonMonoBehaviour<TouchManager>.Instance.GetTouch(TouchManager.eTouchState.Clicked);
                if (!isExit)
                {
                    isExit =
                        SingletonMonoBehaviour<HardKeyManager>.Instance.GetInputKey(eHardKeyKind.A, eHardKeyInput.Down, true) ||
                        SingletonMonoBehaviour<HardKeyManager>.Instance.GetInputKey(eHardKeyKind.B, eHardKeyInput.Down, true);
                    if (isExit)
                    {
                        // A key close sets a key delay on HardKeyManager; a touch close does not.
                        SingletonMonoBehaviour<HardKeyManager>.Instance.SetInputKeyDelay();
                    }
                }
            }

            // Bit 1 only checks input if bit 0 found none.
            if ((this.SysMesWaitOption & (1 << 1)) > 0)
            {
                if (!this.IsSysMesTapWait)
                {
                    this.IsSysMesTapWait = true;
                    this.SysMesWaitImage.gameObject.SetActive(true);
                }
                if (!isExit)
                {
                    isExit = SingletonMonoBehaviour<TouchManager>.Instance.GetTouch(TouchManager.eTouchState.Ended);
                    if (!isExit)
                    {
                        isExit =
                            SingletonMonoBehaviour<HardKeyManager>.Instance.GetInputKey(eHardKeyKind.A, eHardKeyInput.Down, true) ||
                            SingletonMonoBehaviour<HardKeyManager>.Instance.GetInputKey(eHardKeyKind.B, eHardKeyInput.Down, true);
                        if (isExit)
                        {
                            SingletonMonoBehaviour<HardKeyManager>.Instance.SetInputKeyDelay();
                        }
                    }
                }
            }

            // The timeout counts from the start time, so it includes the minimum time on screen.
            if ((this.SysMesWaitOption & (1 << 2)) > 0)
            {
                if ((!isExit) && ((Time.time - this.SysMesWaitTimeSave) > this.SysMesWaitOptionValue))
                {
                    isExit = true;
                }
            }

            if (!isExit)
            {

                if (this.IsSysMesEvent)
                {
                    this.readPosition[this.playingNumber] -= 2;
                }
                return true;
            }
            // Closing hides the message and calls InitButton; for an event-owned message, the next
            // turn reads past opcode 301.
            var uiManager = SingletonMonoBehaviour<UIManager>.Instance;
            this.IsSysMes = false;
            uiManager.OffSystemmessage();
            uiManager.InitButton();
            return false;
        }
        #endregion
        #region ENABLE フェード
        /// <summary>
        /// 350 fades in and 351 fades out over a duration with one decimal (raw 15 is 1.5 s); 352
        /// sets the color from Util.colorList by index.
        /// </summary>
        public bool PlayEventFade()
        {
            switch (this.PrevEventNumber)
            {
                case 350:
                    this.FadeIn(this.GetReadEventFloatShort(1));
                    break;
                case 351:
                    this.FadeOut(this.GetReadEventFloatShort(1));
                    break;
                case 352:
                    this.SetFadeColor(Util.colorList[(short)this.ReadEvent(2)]);
                    break;
                default:
                    break;
            }

            return true;
        }
        public void FadeIn(float _time)
        {
            SingletonMonoBehaviour<UIManager>.Instance.GetUI<FadeController>(UserUI.eUIKind.Canvas_Fade).FadeIn(_time);
        }
        public void FadeIn(float _time, System.Action _action)
        {
            SingletonMonoBehaviour<UIManager>.Instance.GetUI<FadeController>(UserUI.eUIKind.Canvas_Fade).FadeIn(_time, _action);
        }
        public void FadeOut(float _time)
        {
            SingletonMonoBehaviour<UIManager>.Instance.GetUI<FadeController>(UserUI.eUIKind.Canvas_Fade).FadeOut(_time);
        }
        public void FadeOut(float _time, System.Action _action)
        {
            SingletonMonoBehaviour<UIManager>.Instance.GetUI<FadeController>(UserUI.eUIKind.Canvas_Fade).FadeOut(_time, _action);
        }
        public void SetFadeColor(Color _color)
        {
            SingletonMonoBehaviour<UIManager>.Instance.GetUI<FadeController>(UserUI.eUIKind.Canvas_Fade).SetFadeColor(_color);
        }
        #endregion
        #region ENABLE カメラ
        /// <summary>
        /// Camera opcodes act on components of Camera.main: zoom values use two decimals and
        /// durations use one.
        /// </summary>
        public bool PlayEventCamera()
        {
            switch (this.PrevEventNumber)
            {
                case 400:
                    this.SetCameraZoom(GetReadEventFloatShort(2));
                    break;
                case 401:
                    SetCameraZoomFade(GetReadEventFloatShort(2), GetReadEventFloatShort(1), null);
                    break;
                case 402:
                    SetCameraRotation((short)ReadEvent(2), GetReadEventFloatShort(1));
                    break;
                case 403:
                    // Character kind, then number; C# evaluates arguments left to right, so the
                    // operands are read in that order.
                    SetCameraTrakingTarget((short)ReadEvent(2), (short)ReadEvent(2));
                    break;
                case 404:
                    SetCameraTrakingOn();
                    break;
                case 405:
                    SetCameraTrakingOff();
                    break;
                case 406:
                    SetCameraTrakingLate(GetReadEventFloatShort(2));
                    break;
                default:
                    break;
            }

            return true;
        }
        public virtual void SetCameraZoom(float _zoom)
        {
            Camera.main.gameObject.GetComponent<BaseCamera>().SetZoom(_zoom);
        }
        public virtual void SetCameraZoomFade(float _zoom, float _time, System.Action _action)
        {
            // The coroutine runs on this object, so it stops if this object is disabled or
            // destroyed.
            StartCoroutine((Camera.main.gameObject.GetComponent<BaseCamera>().SetZoomFade(_zoom, _time, _action)));
        }
        public virtual void SetCameraRotation(int _count, float _time)
        {
            StartCoroutine(Camera.main.gameObject.GetComponent<BaseCamera>().SetRotation(_count, _time));
        }
        public void SetCameraTrakingTarget(int _kind, int _number)
        {
            Camera.main.gameObject.GetComponent<MoveCamera>().TrakingSetting.TargetObject =
                CharacterManager.Instance.GetCharCtrlClass(_kind, _number).gameObject.transform;
        }
        public void SetCameraTrakingOn()
        {
            Camera.main.gameObject.GetComponent<MoveCamera>().TrakingSetting.IsMove = true;
        }
        public void SetCameraTrakingOff()
        {
            Camera.main.gameObject.GetComponent<MoveCamera>().TrakingSetting.IsMove = false;
        }
        public void SetCameraTrakingLate(float _late)
        {
            Camera.main.gameObject.GetComponent<MoveCamera>().TrakingSetting.LateSpeed = _late;
        }
        #endregion
        #region ENABLE テロップ
        /// <summary>
        /// Telop state mirrors the system message state, with its own timers and options.
        /// </summary>
        public bool IsTelop
        {
            set; get;
        }
        bool IsTelopEvent
        {
            set; get;
        }
        float TelopWaitTime
        {
            set; get;
        }
        float TelopWaitTimeSave
        {
            set; get;
        }
        int TelopWaitOption
        {
            set; get;
        }
        float TelopWaitOptionValue
        {
            set; get;
        }
        bool IsTelopTapWait
        {
            set; get;
        }
        UnityEngine.UI.Image telopTapWaitImage;
        /// <summary>
        /// This image and the background below are looked up under the telop canvas on first use
        /// and cached once found.
        /// </summary>
        UnityEngine.UI.Image TelopTapWaitImage
        { get { if (telopTapWaitImage == null) telopTapWaitImage = SingletonMonoBehaviour<UIManager>.Instance.GetUIChild<UnityEngine.UI.Image>(UserUI.eUIKind.Canvas_Telop, "Window/TapWait"); return telopTapWaitImage; } }
        UnityEngine.UI.Image telopBgImage;
        UnityEngine.UI.Image TelopBgImage
        { get { if (telopBgImage == null) telopBgImage = SingletonMonoBehaviour<UIManager>.Instance.GetUIChild<UnityEngine.UI.Image>(UserUI.eUIKind.Canvas_Telop, "Window/bg"); return telopBgImage; } }

        public void InitTelop()
        {
            this.IsTelop = false;
            this.IsTelopEvent = false;
            this.TelopWaitTime = 0.5f;
            this.TelopWaitTimeSave = 0;

            this.InitTelopWaitOption();
            this.IsTelopTapWait = false;
        }

        public void InitTelopWaitOption()
        {
            this.TelopWaitOption = 0b_1;
            this.TelopWaitOptionValue = 0;
        }
        /// <summary>
        /// Same bit rules as SetSystemMessageWaitOption.
        /// </summary>
        public void SetTelopWaitOption(int _option, float _value)
        {
            if (_option > 0)
            {
                this.TelopWaitOption |= (1 << (_option - 1));
            }
            else if (_option < 0)
            {
                _option *= -1;
                this.TelopWaitOption &= (0b_1111_1111_1111_1111 ^ (1 << (_option - 1)));
            }
            if (_option == 3)
            {
                this.TelopWaitOptionValue = _value;
            }
        }
        /// <summary>
        /// 900 shows a telop, 901 waits for it to close and 902 changes the wait options.
        /// </summary>
        public bool PlayEventTelop()
        {
            switch (this.PrevEventNumber)
            {
                case 900: // テロップセット
                    // Operands, in order: a string index, then x, y, w, h, a and a color index,
                    // each signed 16-bit. Arguments are evaluated left to right, so the script
                    // must follow this order.
                    SetTelop(true, ReadEventString(), true, (short)ReadEvent(2), (short)ReadEvent(2), (short)ReadEvent(2), (short)ReadEvent(2), (short)ReadEvent(2), (short)ReadEvent(2));
                    break;

                case 901: // テロップ待機・終了
                    this.TelopProc();
                    break;

                case 902:
                    this.SetTelopWaitOption((short)this.ReadEvent(2), this.GetReadEventFloatShort(1));
                    break;
                default:
                    break;
            }

            return true;
        }
        /// <summary>
        /// Unlike SetSystemMessage, the start time is not backdated, and both the tap marker and
        /// the background start hidden.
        /// </summary>
        public void SetTelop(bool _isEvent, string _str, bool _isActive,
            int _x, int _y, int _w, int _h, int _a, int _color)
        {
            this.IsTelop = true;
            this.IsTelopEvent = _isEvent;
            this.InitTelopWaitOption();
            SingletonMonoBehaviour<UIManager>.Instance.SetTelop(_str, _isActive, _x, _y, _w, _h, _a, Util.colorList[_color]);
            this.TelopWaitTimeSave = Time.time;
            this.IsTelopTapWait = false;
            this.TelopTapWaitImage.gameObject.SetActive(false);
            this.TelopBgImage.gameObject.SetActive(false);
        }

        /// <summary>
        /// Same flow as SystemMessageProc, except that a key close here sets no key delay.
        /// </summary>
        public bool TelopProc()
        {
            if (this.IsTelop == false)
            {
                return false;
            }
            if (Time.time - this.TelopWaitTimeSave <= this.TelopWaitTime)
            {
                if (this.IsTelopEvent)
                {
                    this.readPosition[this.playingNumber] -= 2;
                }
                return true;
            }

            bool isExit = false;
            if ((this.TelopWaitOption & (1)) > 0)
            {
                if (!this.IsTelopTapWait)
                {
                    this.IsTelopTapWait = true;
                    this.TelopTapWaitImage.gameObject.SetActive(true);
                    // The background appears with the tap marker only when the chapter from
                    // GetNowChapter plus one is at least 5 and that chapter's progress is at least
                    // 95.
                    if (SingletonMonoBehaviour<OriginalGameData>.Instance.GetNowChapter() + 1 >= 5 && SingletonMonoBehaviour<OriginalGameData>.Instance.GetChapterProgress(SingletonMonoBehaviour<OriginalGameData>.Instance.GetNowChapter()) >= 95) this.TelopBgImage.gameObject.SetActive(true);
                    Debug.LogError("TelopTapWaitImage0x1");
                }
                isExit = SingletonMonoBehaviour<TouchManager>.Instance.GetTouch(TouchManager.eTouchState.Clicked);
                if (!isExit)
                {
                    isExit = SingletonMonoBehaviour<HardKeyManager>.Instance.GetInputKey(eHardKeyKind.A, eHardKeyInput.Down, true)
                        || SingletonMonoBehaviour<HardKeyManager>.Instance.GetInputKey(eHardKeyKind.B, eHardKeyInput.Down, true);
                }
            }

            if ((this.TelopWaitOption & (1 << 1)) > 0)
            {
                if (!this.IsTelopTapWait)
                {
                    this.IsTelopTapWait = true;
                    this.TelopTapWaitImage.gameObject.SetActive(true);
                    if (SingletonMonoBehaviour<OriginalGameData>.Instance.GetNowChapter() + 1 >= 5 && SingletonMonoBehaviour<OriginalGameData>.Instance.GetChapterProgress(SingletonMonoBehaviour<OriginalGameData>.Instance.GetNowChapter()) >= 95) this.TelopBgImage.gameObject.SetActive(true);
                    Debug.LogError("TelopTapWaitImage0x2");
                }
                if (!isExit)
                {
                    isExit = SingletonMonoBehaviour<TouchManager>.Instance.GetTouch(TouchManager.eTouchState.Ended);
                    if (!isExit)
                    {
                        isExit = SingletonMonoBehaviour<HardKeyManager>.Instance.GetInputKey(eHardKeyKind.A, eHardKeyInput.Down, true)
                            || SingletonMonoBehaviour<HardKeyManager>.Instance.GetInputKey(eHardKeyKind.B, eHardKeyInput.Down, true);
                    }
                }
            }

            if ((this.TelopWaitOption & (1 << 2)) > 0)
            {
                if ((!isExit) && ((Time.time - this.TelopWaitTimeSave) > this.TelopWaitOptionValue))
                {
                    isExit = true;
                }
            }

            if (!isExit)
            {

                if (this.IsTelopEvent)
                {
                    this.readPosition[this.playingNumber] -= 2;
                }
                return true;
            }
            // Closing clears IsTelop and hides the telop; the cached images are kept.
            this.IsTelop = false;
            SingletonMonoBehaviour<UIManager>.Instance.OffTelop();
            return false;
        }
        #endregion
        #region ENABLE フラッシュ
        /// <summary>
        /// Flash state: FlashSet starts a flash, and FlashProc fades it and turns the canvas off at
        /// the end time.
        /// </summary>
        private bool IsFlash = false;
        bool IsFlashOnce = false;
        Color FlashNowColor;
        Color FlashColor_0;
        Color FlashColor_1;
        float FlashProcTime = 0;
        float FlashProcEndTime = 0;
        Image flashImage;
        Image FlashImage
        { set { flashImage = value; }
          // Cleared at the end of each flash, so the next use fetches the flash canvas image
          // again.
          get { return flashImage == null ? flashImage = SingletonMonoBehaviour<UIManager>.Instance.GetUI<Image>(UserUI.eUIKind.Canvas_Flash) : flashImage; } }

        public bool PlayEventFlash()
        {
            switch (this.PrevEventNumber)
            {
                case 950: // フラッシュセット
                    // Two color indices, read unsigned, then a duration with one decimal; a flash
                    // started by this opcode always fades.
                    FlashSet(Util.colorList[this.ReadEvent(2)], Util.colorList[this.ReadEvent(2)], GetReadEventFloatShort(1), true);
                    break;
                default:
                    break;
            }

            return true;
        }

        /// <summary>
        /// Enables the flash canvas and starts the image as fully transparent white; the start
        /// color only takes effect in FlashProc.
        /// </summary>
        public void FlashSet(Color _c0, Color _c1, float _time, bool _isOnce)
        {
            this.IsFlash = true;
            this.IsFlashOnce = _isOnce;
            this.FlashNowColor = _c0;
            this.FlashColor_0 = _c0;
            this.FlashColor_1 = _c1;
            this.FlashProcTime = _time;
            this.FlashProcEndTime = Time.time + _time;
            SingletonMonoBehaviour<UIManager>.Instance.SetUIActive(UserUI.eUIKind.Canvas_Flash, true);
            this.FlashImage.color =
                new Color(1f, 1f, 1f, 0f);
        }
        public void FlashProc()
        {
            if (this.IsFlash == false)
            {
                return;
            }
            // At the end time the flash canvas is turned off and the cached image is dropped.
            if (this.FlashProcEndTime <= Time.time)
            {
                this.IsFlash = false;
                SingletonMonoBehaviour<UIManager>.Instance.SetUIActive(UserUI.eUIKind.Canvas_Flash, false);
                this.FlashImage = null;
                return;
            }

            // A flash set with _isOnce false keeps the image transparent until it ends.
            if (!this.IsFlashOnce)
            {
                return;
            }
            // Alpha runs from 0.5 at the start to 0 at half time and below 0 after that: with
            // _time 2 and 0.5 s passed, 1.5 / 2 - 0.5 = 0.25.
            this.FlashNowColor.a = (this.FlashProcEndTime - Time.time) / this.FlashProcTime - 0.5f;
            this.FlashImage.color = this.FlashNowColor;
        }
        #endregion

        /// <summary>
        /// True when the last IsPlayEventAll pass ran at least one event.
        /// </summary>
        public bool IsCheckNowEventPlaying()
        {
            return this.t[3] > 0;
        }
        /// <summary>
        /// Runs every active event once, moving the previous pass's count to t[4] before storing
        /// the new one.
        /// </summary>
        public void IsPlayEventAll()
        {
            this.t[4] = this.t[3];
            this.t[3] = this.PlayAll();
        }
    }
}
