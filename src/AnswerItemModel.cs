/*
 * Wraps one answer entry of a question for data binding. The answer value and text are read
 * straight from the wrapped data. The display flag, the answer state and the selection command are
 * set from outside and raise change notifications through SetProperty.
 */
using Gravity.DravoRo;
using Gravity.DataBinding;
using UnityEngine;

public class AnswerItemModel : BindableObject {

    private QuestionItemData.AnswerItemData itemData;

    public AnswerItemModel(QuestionItemData.AnswerItemData data)
    {
        itemData = data;
    }

    private string answerFlag;
    public string AnswerFlag
    {
        get { return answerFlag; }
        set { SetProperty(ref answerFlag, value, "answerFlag"); }
    }
    public Answer ItemAnswer
    {
        get { return itemData.ItemFlag; }
    }
    public string Description
    {
        get { return itemData.Text; }
    }

    private AnswerState itemState;
    public AnswerState ItemState
    {
        get { return itemState; }
        set { SetProperty(ref itemState, value); }
    }

    private ICommand selectedCommand;

    public ICommand SelectedCommand
    {
        get { return selectedCommand; }
        set { SetProperty(ref selectedCommand, value); }
    }
}
