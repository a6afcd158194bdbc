/*
 * Main-game scene controller that starts the main BGM and copies Player's static score into the UI
 * text every frame. It shows the clear image on GoalEvent or the game-over image on
 * NonBatteryEvent, both received through the message broker, and plays the matching music. After
 * either outcome it listens for the R key: after a clear, R loads the Title scene, and after a
 * game over, R reloads MainGame.
 */
using UnityEngine;
using UniRx.Triggers;
using UniRx;
using System;
using KanKikuchi.AudioManager;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{
    [SerializeField] private GameObject gameClearImage;
    [SerializeField] private GameObject gameoverImage;
    [SerializeField] private Text scoreText;

    void Start()
    {
        BGMManager.Instance.Play("BGM/MainBGM");

        MessageBroker.Default.Receive<GoalEvent>().Subscribe(_ =>
        {
            GameClear();
        }).AddTo(this);

        // Player publishes this event once, in the frame its battery runs out, because its Update
        // returns early from then on.
        MessageBroker.Default.Receive<NonBatteryEvent>().Subscribe(_ =>
        {
            GameOver();
        }).AddTo(this);
    }

    void Update()
    {
        // Reading the static field every frame keeps the text in step with any change to
        // Player.score without needing a subscription.
        scoreText.text = Player.score.ToString();
    }

    void GameClear()
    {
        //画像表示
        gameClearImage.SetActive(true);
        //Rキーでタイトルへ
        Observable.EveryUpdate().Where(_ => Input.GetKeyDown("r")).Subscribe(_ =>
        {
            // The key subscription is tied to this object, so it ends when the scene unloads.
            SceneManager.LoadScene("Title");
        }).AddTo(this);
        BGMManager.Instance.Play("BGM/GameClear", 1f, 0, 1, false);
    }

    void GameOver()
    {
        //画像表示
        gameoverImage.SetActive(true);
        //Rキーでリトライ
        Observable.EveryUpdate().Where(_ => Input.GetKeyDown("r")).Subscribe(_ =>
        {
            SceneManager.LoadScene("MainGame");
        }).AddTo(this);
        BGMManager.Instance.Play("BGM/Gameover", 1f, 0, 1, false);
    }
}
