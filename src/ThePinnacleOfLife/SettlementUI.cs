/*
 * End-of-game results form showing the player's name, achievement line, ranking place, job title,
 * total score, vehicle, house and mate. On open it asks the account data to update its ranking
 * data and fills the texts only inside that callback. The return button closes the form and
 * restarts the game through the main game procedure.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ThePinnacleOfLife
{
    // 结算界面
    public class SettlementUI : ThePinnacleOfLife.UI.UGuiForm
    {
        private Text playerNameText;
        private Text playerAchievementText;
        private Text playerRankText;
        private Text playerJobTitleText;
        private Text playerTotalScoreText;
        private Text playerVehicleText;
        private Text playerHouseText;
        private Text playerMateText;
        private Button resetBtn;

        private void InitComponent()
        {
            // Every field comes from a fixed path under BG/Show in the form's hierarchy. If one of
            // those children is renamed or moved in the prefab, transform.Find returns null and
            // the GetComponent call on that line fails.
            playerNameText = transform.Find("BG/Show/Name").GetComponent<Text>();
            playerAchievementText = transform.Find("BG/Show/Text").GetComponent<Text>();
            playerRankText = transform.Find("BG/Show/Gank").GetComponent<Text>();
            playerJobTitleText = transform.Find("BG/Show/Item_1/Text").GetComponent<Text>();
            playerTotalScoreText = transform.Find("BG/Show/Item_2/Text").GetComponent<Text>();
            playerVehicleText = transform.Find("BG/Show/Item_3/Text").GetComponent<Text>();
            playerHouseText = transform.Find("BG/Show/Item_4/Text").GetComponent<Text>();
            playerMateText = transform.Find("BG/Show/Item_5/Text").GetComponent<Text>();
            resetBtn = transform.Find("BG/Show/Return").GetComponent<Button>();
        }

        private void RegisterEvent()
        {
            resetBtn.onClick.AddListener(OnClickResetBtn);
        }

        private void RemovEvent()
        {
            resetBtn.onClick.RemoveListener(OnClickResetBtn);
        }

        private void OnClickResetBtn()
        {
            // The form closes first. ResetGame runs only when the current procedure is a
            // ProcedureMainGame; otherwise the form just closes.
            GameEntry.UI.CloseUIForm(this);

            // 重新跳转主场景
            if (GameEntry.Procedure.CurrentProcedure is ProcedureMainGame)
            {
                (GameEntry.Procedure.CurrentProcedure as ProcedureMainGame).ResetGame();
            }
        }

        private void OnClickShareBtn()
        {
        }

        private void ShowText()
        {
            var accountData = GameEntry.PlayerAccount.AccountData;
            playerNameText.text = accountData.Name;
            // The achievement line is derived from job title, vehicle and house taken together.
            playerAchievementText.text = ConfigSettlements.GetAchievementStr(accountData.JobTitle, accountData.Vehicle, accountData.House);
            playerRankText.text = string.Format("福不服排行榜第{0}位", GameEntry.PlayerAccount.AccountData.RankOrder);
            playerJobTitleText.text = ConfigTypeRescs.GetData(accountData.JobTitle).GetName;
            playerTotalScoreText.text = accountData.TotalScore.ToString();
            // A value of 0 means none and shows the placeholder text instead of a ConfigTypeRescs
            // lookup. The job title has no such case and is always looked up.
            if (accountData.Vehicle == 0) playerVehicleText.text = "暂无";
            else playerVehicleText.text = ConfigTypeRescs.GetData(accountData.Vehicle).GetName;
            if (accountData.House == 0) playerHouseText.text = "暂无";
            else playerHouseText.text = ConfigTypeRescs.GetData(accountData.House).GetName;
            if (accountData.Mate == 0) playerMateText.text = "暂无";
            else playerMateText.text = ConfigTypeRescs.GetData(accountData.Mate).GetName;
        }

        protected override void OnInit(object userData)
        {
            base.OnInit(userData);
            InitComponent();
        }
        protected override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            RegisterEvent();
            GameEntry.PlayerAccount.AccountData.UpdateRankingData(() => { ShowText(); });
        }
        protected override void OnClose(bool isShutdown, object userData)
        {
            base.OnClose(isShutdown, userData);
            RemovEvent();
        }
    }
}
