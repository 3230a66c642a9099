/*
 * Drives an NPC conversation from a comma-separated text asset. Start splits it into rows and
 * shows the row whose id matches dialogIndex; each shown row either sets the next id, spawns
 * choice buttons, checks or takes items, gives items, or closes the panel. The F key, the talk
 * button and option buttons all advance by calling ShowDialogRow again. The player's dialogue
 * state is switched on in Start and off when the conversation ends or a WAIT row fails.
 */
using KinematicCharacterController.Examples;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
public class DialoguePanel : BasePanel
{
    private Transform UIRightCenter;
    private Transform UIMainText;
    private Transform UISpeakerName;

    private Transform UIClickButton;
    private Transform UIButtonGroup;

    public GameObject DialogueSelectPrefab;
    
    /// <summary>
    /// One panel at a time: Awake destroys a second instance and keeps the first.
    /// </summary>
    private static DialoguePanel _instance;

    public static DialoguePanel Instance => _instance;

    public TextAsset dialogDataFile;

    /// <summary>
    /// Id of the row ShowDialogRow looks for next; rows set it from their fifth cell.
    /// </summary>
    public int dialogIndex;

    public string[] dialogRows;


    /// <summary>
    /// True while choice buttons are on screen, which blocks F from advancing.
    /// </summary>
    private bool StartOption = false;

    /// <summary>
    /// Only stores the asset; ReadText parses it in Start, so it must be set before the panel's
    /// first frame to be used there.
    /// </summary>
    public void SetNPCDialogData(TextAsset NPCDLG)
    {
        dialogDataFile = NPCDLG;
        
        if(dialogDataFile != null)
        {
            Debug.Log(dialogDataFile.name);
        }
        else
        {
            Debug.Log("NULL");
        }
    }

    public bool IsPanelActive()
    {
        return gameObject.activeInHierarchy;
    }

    public void SetActivePanel()
    {
        gameObject.SetActive(true);
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.F) && !StartOption)
        {
            ShowDialogRow();
        }
        else if(Input.GetKeyDown(KeyCode.F))
        {
            if(StartOption == true)
            {
                return;
            }
            else
            {
                return;
            }
        }

           
    }

    protected override void Awake()
    {
        

        base.Awake();
        // A second panel removes its own object and skips InitUI, so only the first keeps button
        // listeners.
        if (_instance != null && _instance != this)
        {
            Destroy(this.gameObject);
        }
        else
        {
            _instance = this;

            InitUI();
            InitPrefab();
        }

        // Every panel starts a conversation at row id 0.
        dialogIndex = 0;
    }

    void Start()
    {
        ReadText(dialogDataFile);
        ShowDialogRow();

        ExamplePlayer.Instance?.SetDialogueState(true);
    }


    void InitPrefab()
    {
        // Loaded from a Resources path at runtime; if the load fails, option buttons cannot be
        // created.
        DialogueSelectPrefab = Resources.Load("Prefabs/Panel/Interactable/Option") as GameObject;
        if (DialogueSelectPrefab == null)
        {
            Debug.Log("LotteryCellPrefab == null");
            return;
        }
        Debug.Log("LotteryCellPrefab != null");
    }

    void InitUI()
    {
        InitUIName();
        InitClick();
    }

    void InitUIName()
    {
        // Paths are relative to this panel, so renaming these children breaks the lookups.
        UIRightCenter = transform.Find("RightCenter");
        UIMainText = transform.Find("CenterBottom/Talk/MainText");
        UISpeakerName = transform.Find("CenterBottom/Talk/Name");
        UIClickButton = transform.Find("CenterBottom/Talk/Button");
        UIButtonGroup = transform.Find("RightCenter/ButtonGroup");
    }

    void InitClick()
    {
        //对对话框按钮添加响应
        UIClickButton.GetComponent<Button>().onClick.AddListener(OnClickButton);
    }

    void OnClickButton()
    {
        ShowDialogRow();
        Debug.Log("OnClickButton");
    }


    public void UpdateText(string _name, string _text)
    {
        UISpeakerName.GetComponent<TextMeshProUGUI>().text = _name;
        UIMainText.GetComponent<TextMeshProUGUI>().text = _text;
    }


    public void ReadText(TextAsset _textAsset)
    {
        // One string per line; cells are split later, when each row is searched.
        dialogRows = _textAsset.text.Split('\n');
        Debug.Log("读取成功");
    }

    public void ShowDialogRow()//显示行
    {
        // Scans every row for the tag and id. For example, "#,0,A,Hi,1" with dialogIndex 0 shows
        // speaker A saying Hi and sets dialogIndex to 1. A tag check fails before int.Parse runs,
        // so rows with other tags, such as a header, are skipped without parsing.
        for (int j = 0; j < dialogRows.Length; j++)
        {
            string[] cells = dialogRows[j].Split(',');
            if (cells[0] == "#" && int.Parse(cells[1]) == dialogIndex)
            {
                StartOption = false;
                UpdateText(cells[2], cells[3]);
                
                dialogIndex = int.Parse(cells[4]);

                UIClickButton.gameObject.SetActive(true);

                return;
            }
            else if (cells[0] == "&" && int.Parse(cells[1]) == dialogIndex)//现将按钮生成，再由玩家点击进入下一个对话
            {
                StartOption = true;

                UIClickButton.gameObject.SetActive(false);

                // Passes the row position, not the id, so GenerateOption can walk the following
                // rows.
                GenerateOption(j);
            }
            else if (cells[0] == "END" && int.Parse(cells[1]) == dialogIndex)
            {
                StartOption = false;

                // Hands control back to the player before the panel closes and the main panel
                // opens.
                ExamplePlayer.Instance?.SetDialogueState(false);

                ClosePanel();
                UIManager.Instance.OpenPanel("MainPanel");
            }
            else if (cells[0] == "WAIT" && int.Parse(cells[1]) == dialogIndex)
            {
                StartOption = false;

                UpdateText(cells[2], cells[3]);

                // The seventh cell names an item id and the eighth a required count. With a count
                // of 3 and only 2 held, dialogIndex stays on this row's id and the panel hides, so
                // the same check runs next time.
                int id = int.Parse(cells[6]);

                if (GameManager.Instance.GetItemCount(id) >= int.Parse(cells[7]))
                {
                    dialogIndex = int.Parse(cells[4]);
                    // Called once when the check passes, whatever count was required.
                    GameManager.Instance.RandomDeleteItem1(id);
                }
                else
                {
                    dialogIndex = int.Parse(cells[1]);
                    
                    gameObject.SetActive(false);

                    ExamplePlayer.Instance?.SetDialogueState(false);

                    UIManager.Instance.OpenPanel("MainPanel");
                }

                return;
            }
            else if (cells[0] == "GIVE" && int.Parse(cells[1]) == dialogIndex)
            {
                StartOption = false;

                // "F" gives food and "W" gives lottery items, as many times as the eighth cell
                // says; any other value gives nothing but still shows the text.
                string giveID = cells[6];

                if(giveID == "F")
                {
                    for (int GiveIndex = 0; GiveIndex < int.Parse(cells[7]); GiveIndex++)
                    {
                        GameManager.Instance.GetFoodRandom1(true);
                    }
                }
                else if(giveID == "W")
                {
                    for(int GiveIndex = 0;GiveIndex < int.Parse(cells[7]); GiveIndex++)
                    {
                        GameManager.Instance.GetLotteryRandom1(true);
                    }
                }
                
                UpdateText(cells[2], cells[3]);
                
                dialogIndex = int.Parse(cells[4]);

                UIClickButton.gameObject.SetActive(true);

                return;
            }
            
        }
    }

    /// <summary>
    /// Adds one button per consecutive "&amp;" row starting at _index, recursing to the next row
    /// and stopping at the first row of another tag or at the end of the file.
    /// </summary>
    public void GenerateOption(int _index)
    {
        if (_index >= dialogRows.Length)
        {
            return;
        }

        string[] cells = dialogRows[_index].Split(",");

        if (cells[0] == "&")
        {
            GameObject optionGameObject = Instantiate(DialogueSelectPrefab, UIButtonGroup);
            optionGameObject.GetComponentInChildren<TextMeshProUGUI>().text = cells[3];//获取子物体下的TMP文本控件来改变文本信息
            // The lambda captures this call's own cells array, so each button jumps to the id from
            // its own row.
            optionGameObject.GetComponentInChildren<Button>().onClick.AddListener(() => OnOptionClick(int.Parse(cells[4])));//对这个按钮添加事件监听
            Debug.Log(_index);


            GenerateOption(_index + 1);
        }
    }

    /// <summary>
    /// Sets the chosen target id, clears the old buttons and shows that row.
    /// </summary>
    public void OnOptionClick(int _id)
    {
        dialogIndex = _id;

        for (int i = 0; i < UIButtonGroup.childCount; i++)
        {
            Destroy(UIButtonGroup.GetChild(i).gameObject);
        }
        // After the old buttons are marked, so a target that is another choice keeps its own.
        ShowDialogRow();
    }
}
