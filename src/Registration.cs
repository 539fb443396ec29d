/*
 * Runs an enrollment form as a scene singleton. EnterEditForm disables the form's BoxCollider and
 * shows the sign button. Signing raises OnFormSigned and then calls ExitEditForm, which hides the
 * button, restores the collider and copies the names, next of kin and gender into MetaGame. Start
 * wires these listeners, so these paths depend on Start having run.
 */
using UnityEngine;
using UnityEngine.UI;

public class Registration : MonoBehaviourSingleton<Registration>
{
    [SerializeField]
    private InputField _FirstNameField;
    [SerializeField]
    private InputField _LastNameField;
    [SerializeField]
    private Toggle _MaleToggle;
    [SerializeField]
    private Toggle _FemaleToggle;
    [SerializeField]
    private InputField _NextOfKinField;

    [SerializeField]
    private GameObject _EnrollmentForm;
    [SerializeField]
    private Button _SignAndTurnInButton;

    public delegate void OnFormSignedDelegate();

    public OnFormSignedDelegate OnFormSigned;

    private bool _IgnoreValueChange;

    // Use this for initialization
    void Start()
    {
        // The two gender toggles are kept opposite. _IgnoreValueChange stops the change to one
        // toggle from re-entering the other toggle's listener and flipping it back.
        _MaleToggle.onValueChanged.AddListener((bool newVal) => {
            if (!_IgnoreValueChange) {
                _IgnoreValueChange = true;
                _FemaleToggle.isOn = !newVal;
                _IgnoreValueChange = false;
            }
        });

        _FemaleToggle.onValueChanged.AddListener((bool newVal) => {
            if (!_IgnoreValueChange) {
                _IgnoreValueChange = true;
                _MaleToggle.isOn = !newVal;
                _IgnoreValueChange = false;
            }
        });
            
        _SignAndTurnInButton.onClick.AddListener(() => {
            if (OnFormSigned != null) {
                OnFormSigned();
            }
            // Subscribers run before the form values are copied to MetaGame.
            ExitEditForm();
        });
    }

    public void EnableForm()
    {
        _EnrollmentForm.gameObject.SetActive(true);
    }

    public void DisableForm()
    {
        _EnrollmentForm.gameObject.SetActive(false);
    }

    void EscapeKeyHandler()
    {
        ExitEditForm();
    }

    public void EnterEditForm()
    {
        _EnrollmentForm.GetComponent<BoxCollider>().enabled = false;
        _SignAndTurnInButton.gameObject.SetActive(true);
    }

    public void ExitEditForm()
    {
        _SignAndTurnInButton.gameObject.SetActive(false);
        _EnrollmentForm.GetComponent<BoxCollider>().enabled = true;

        MetaGame.Instance.PlayerFirstName = _FirstNameField.text;
        MetaGame.Instance.PlayerLastName = _LastNameField.text;
        MetaGame.Instance.PlayerNextOfKin = _NextOfKinField.text;
        // Gender is Female whenever the male toggle is off.
        MetaGame.Instance.PlayerGender = _MaleToggle.isOn ? MetaGame.Gender.Male : MetaGame.Gender.Female;
    }
}
