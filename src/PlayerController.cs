/*
 * Tank-style movement: horizontal input turns the body, and vertical input sets a forward speed
 * eased by MoveAcceleration. The position is published to shaders as _PlayerPosition. The
 * singleton is set in Awake so other scripts can read it from their Start or Update.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class PlayerController : MonoBehaviour
{
    private const float MoveAcceleration = 10f;
    public float moveSpeed = 1;
    public float rotationSpeed = 1;

    float _currentSpeed;

    InputAction moveAction;
    Rigidbody rb;

    public static PlayerController singleton;

    void Awake()
    {
        singleton = this;
    }

    void Start()
    {
        moveAction = InputSystem.actions.FindAction("Move");
        rb = GetComponent<Rigidbody>();
    }

    void Update()
    {
        Shader.SetGlobalVector("_PlayerPosition", transform.position);
    }

    void FixedUpdate()
    {
        // Input is scaled by fixedDeltaTime before use, so with a 0.02 step full forward input
        // targets a speed of 0.02*moveSpeed.
        var moveInput = Time.fixedDeltaTime * moveAction.ReadValue<Vector2>();

        transform.Rotate(moveInput.x * rotationSpeed * Vector3.up);
        var targetSpeed = moveInput.y * moveSpeed;
        _currentSpeed = Mathf.MoveTowards(_currentSpeed, targetSpeed, MoveAcceleration * Time.fixedDeltaTime);
        // The existing vertical velocity is kept so that gravity still acts.
        rb.linearVelocity = _currentSpeed * transform.forward + rb.linearVelocity.y * Vector3.up;
    }
}
