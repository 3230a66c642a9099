using UnityEngine;

public class EnemyAttackTest : MonoBehaviour
{
    Animator ani;
    
    public void Awake()
    {
        ani = GetComponent<Animator>();
    }

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Runs every frame, so the animator is held in Attack_test.
        ani.Play("Attack_test");
    }
}
