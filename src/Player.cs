/*
 * Player controller for movement, jumping, the battery-powered flashlight, score and damage.
 * Pickups, enemies and the goal reach it through the message broker: batteries recharge it,
 * diamonds and the goal add score, and enemy hits drain battery and score and grant one second of
 * invulnerability. Update reads input, chooses the horizontal speed and facing, checks the ground
 * with an overlap box, and drains the battery; FixedUpdate then applies the stored speed to the
 * rigidbody. When the battery is empty, the player stops and publishes NonBatteryEvent.
 */
using UnityEngine;
using UniRx.Triggers;
using UniRx;
using System;
using KanKikuchi.AudioManager;
using DG.Tweening;

public class Player : MonoBehaviour
{

    private Rigidbody2D rb;
    private BoxCollider2D col;
    private bool isWallRight;
    private bool isWallLeft;
    private bool isGround;
    /// <summary>
    /// Start sets this to a mask with only the Ground layer's bit, so the ground check ignores
    /// every other layer.
    /// </summary>
    private LayerMask whatIsGround;
    /// <summary>
    /// Distance below the transform, multiplied by the y scale, at which the ground-check box is
    /// centered.
    /// </summary>
    private const float centerY = 0.1f;
    private bool isJump;
    /// <summary>
    /// Update sets this from input and FixedUpdate applies it, which keeps input reading and
    /// physics on their own timing.
    /// </summary>
    private float inputSpeed;
    /// <summary>標準速度</summary>
    [SerializeField] private float speed;
    /// <Summary>ジャンプ力</Summary>
    [SerializeField] private float jumpPower;
    [SerializeField] private GameObject flashlightObject;
    private UnityEngine.Experimental.Rendering.Universal.Light2D flashlight;
    const float flashlightMaxRadius = 5f;
    [SerializeField] private UnityEngine.Experimental.Rendering.Universal.Light2D pointLight;
    [SerializeField] private GameObject rightCollider;
    [SerializeField] private GameObject leftCollider;
    [SerializeField] private GameObject player;
    /// <summary>電池残量</summary>
    [SerializeField] private float battery;
    private Animator anim;
    private SpriteRenderer playerRenderer;
    /// <summary>無敵中かどうか</summary>
    private bool isInvinsible;
    //ダイヤ取得数保有
    private int diamond;
    private bool isClear;
    private bool isGameOver;
    /// <summary>
    /// Static so GameManager can read it without a reference; Start resets it to 0 each time the
    /// scene loads.
    /// </summary>
    public static int score;

    void Start()
    {
        score = 0;
        rb = GetComponent<Rigidbody2D>();
        col = GetComponent<BoxCollider2D>();
        // The animator and sprite sit on the separate player object, which is also the one rotated
        // to face left or right.
        anim = player.GetComponent<Animator>();
        playerRenderer = player.GetComponent<SpriteRenderer>();
        flashlight = flashlightObject.GetComponent<UnityEngine.Experimental.Rendering.Universal.Light2D>();
        whatIsGround = 1 << LayerMask.NameToLayer("Ground");
        // The light radius tracks the battery value here and on every change through
        // UpdateFlashlight, so the light shrinks as the charge drops.
        flashlight.pointLightOuterRadius = battery;



        //電池ゲット
        MessageBroker.Default.Receive<GetBatteryEvent>().Subscribe(_ =>
        {
            GetBattery();
        }).AddTo(this);

        //ダイヤゲット
        MessageBroker.Default.Receive<GetDiamondEvent>().Subscribe(_ =>
        {
            GetDiamond();
        }).AddTo(this);

        //敵に当たった
        MessageBroker.Default.Receive<HitEnemy>().Subscribe(e =>
        {
            Damage(e.damage);
        }).AddTo(this);

        //ゴール
        MessageBroker.Default.Receive<GoalEvent>().Subscribe(e =>
        {
            GameClear();
        }).AddTo(this);

        // Stay events keep a wall flag set while a Ground-tagged collider overlaps that side
        // trigger, and Exit events clear it; Update uses the flags to refuse movement into that
        // side.
        this.rightCollider.OnTriggerStay2DAsObservable().Select(hit => hit.gameObject.tag).Where(tag => tag == "Ground").Subscribe(_ =>
        {
            isWallRight = true;
        }).AddTo(this);

        this.leftCollider.OnTriggerStay2DAsObservable().Select(hit => hit.gameObject.tag).Where(tag => tag == "Ground").Subscribe(_ =>
        {
            isWallLeft = true;
        }).AddTo(this);

        this.rightCollider.OnTriggerExit2DAsObservable().Select(hit => hit.gameObject.tag).Where(tag => tag == "Ground").Subscribe(_ =>
        {
            isWallRight = false;
        }).AddTo(this);

        this.leftCollider.OnTriggerExit2DAsObservable().Select(hit => hit.gameObject.tag).Where(tag => tag == "Ground").Subscribe(_ =>
        {
            isWallLeft = false;
        }).AddTo(this);
    }

    void Update()
    {
        // After a clear or game over, horizontal speed stays 0 while physics still runs, so the
        // body can still fall.
        if (isClear||isGameOver)
        {
            inputSpeed = 0;
            return;
        }

        Vector2 pos = transform.position;
        //入力、横移動
        float x = Input.GetAxisRaw("Horizontal");
        // Pressing toward a blocked side counts as no input, which keeps the body from pushing
        // into the wall.
        if (x > 0 && !isWallRight)
        {
            inputSpeed = speed;
            //右向く
            player.transform.rotation = new Quaternion(0f, 0f, 0f, 0f);
            anim.SetBool("Move",true);
        }
        else if (x < 0 && !isWallLeft)
        {
            inputSpeed = -speed;
            //左向く
            player.transform.rotation = new Quaternion(0f, 180f, 0f, 0f);
            anim.SetBool("Move",true);
        }
        else
        {
            inputSpeed = 0;
            anim.SetBool("Move",false);
        }

        //上向き判定
        float y = Input.GetAxisRaw("Vertical");
        if (y > 0)
        {
            flashlight.transform.localRotation = Quaternion.Euler(0, 0, 0);
            anim.SetBool("Up",true);
        }
        else
        {
            flashlight.transform.localRotation = Quaternion.Euler(0, 0, -90);
            anim.SetBool("Up",false);
        }

        // 衝突判定
        Vector2 groundPos = new Vector2(pos.x, pos.y - centerY * transform.localScale.y);
        Vector2 halfSize = new Vector2(col.size.x * 0.49f, 0.4f);
        isGround = Physics2D.OverlapArea(groundPos + halfSize, groundPos - halfSize, whatIsGround);
        if (isGround)
        {
            // Touching ground clears isJump, so Jump can start a new jump.
            isJump = false;
        }
        if(!isJump){
            anim.SetBool("Jump",false);
        }

        // ジャンプ
        Jump();

        // Drains 0.18 a second (0.003 a frame at 60 fps), so a battery of 10 lasts about 55 s.
        if (battery > 0)
        {
            battery -= 0.18f * Time.deltaTime;
            UpdateFlashlight();
        }
        else
        {
            // Once the battery reaches zero, this branch runs a single time, because the early
            // return at the top of Update skips everything from the next frame on.
            pointLight.pointLightOuterRadius=0;
            isGameOver=true;
            MessageBroker.Default.Publish(new NonBatteryEvent());
        }
    }

    void FixedUpdate()
    {
        // Caps the fall speed at 15 units per second and otherwise keeps the vertical velocity
        // physics produced.
        rb.velocity = new Vector2(inputSpeed, Mathf.Max(-15f, rb.velocity.y));
    }

    /// <summary>電池取得</summary>
    void GetBattery()
    {
        score += 100;
        // 電池出現が10より小さかったら
        if (battery < 10)
        {
            // The recharge only applies below 10 and can overshoot it: 9 becomes 12, while 10 or
            // more stays unchanged.
            battery += 3;
        }
        UpdateFlashlight();

        SEManager.Instance.Play("SE/Item");
    }

    /// <summary>フラッシュライト更新</summary>
    void UpdateFlashlight()
    {
        flashlight.pointLightOuterRadius = battery;
    }

    /// <summary>キャラクターのジャンプを制御</summary>
    void Jump()
    {
        // Starting a jump needs the ground check, a fresh press and a clear isJump; it replaces
        // the vertical velocity with jumpPower.
        if (isGround && Input.GetButtonDown("Jump") && !isJump)
        {
            rb.velocity = new Vector2(rb.velocity.x, jumpPower);
            isJump = true;
            anim.SetBool("Jump",true);
        }
        // Holding Jump while still rising cuts gravity to 0.6, so a longer hold gives a higher
        // jump; every other frame restores full gravity.
        if (!isGround && rb.velocity.y > 0 && Input.GetButton("Jump"))
        {
            anim.SetBool("Jump",true);
            rb.gravityScale = .6f;
        }
        else
        {
            rb.gravityScale = 1f;
        }
    }

    void GetDiamond()
    {
        score += 10000;
        diamond++;
        SEManager.Instance.Play("SE/Item");
    }

    void GameClear()
    {
        // Besides the bonus, isClear freezes input in Update and makes Damage ignore any further
        // hits.
        score += 100000;
        isClear = true;
    }

    /// <summary>ダメージ処理</summary>
    void Damage(float damage)
    {
        // Hits are ignored entirely during invulnerability and after a game over or clear.
        if (isInvinsible || isGameOver || isClear)
        {
            return;
        }

        // Each accepted hit also blinks the sprite through eight 0.1 s alpha steps (four fade-out
        // and fade-in pairs, 0.8 s in all), which ends within the one-second invulnerability.
        SEManager.Instance.Play("SE/Damage");

        //無敵にする
        isInvinsible = true;
        // The cast applies before the multiply, so damage 10 costs 1000 points and a fractional
        // 2.5 is cut to 2, costing 200.
        score -= (int)damage * 100;

        // A hit that takes the battery to zero or below ends the game on a later Update.
        battery -= damage;
        UpdateFlashlight();

        //1秒後に無敵解除
        Observable.Timer(TimeSpan.FromSeconds(1)).Subscribe(_ =>
        {
            isInvinsible = false;
        }).AddTo(this);

        //点滅させる
        DOTween.ToAlpha(() => playerRenderer.color, color => playerRenderer.color = color, 0, 0.1f).SetLoops(8, LoopType.Yoyo);
    }
}
