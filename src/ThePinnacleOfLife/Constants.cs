namespace ThePinnacleOfLife {
    public enum DialogDir {
        Left,
        Right,
        Top,
        Bottom,
        Mid,
    }


    /// <summary>
    /// None comes first, so a freshly defaulted cell status is None, not Empty.
    /// </summary>
    public enum GameCellStatus {
        None,
        Empty,
        Preset,
        Placed,
        Precycle
    }

    /// <summary>
    /// NoneMerge is a separate member from None, which is the default value.
    /// </summary>
    public enum MergeType {
        None,
        BaseMerge,
        Recycle,
        EnsureMerge,
        AllMerge,

        NoneMerge,
    }

    public enum PropType {
        None,
        Undo,
        ReplacePreview
    }

    /// <summary>
    /// Card types by TypeID in Type.csv.
    /// </summary>
    public enum CardType {
        Job = 1,
        Love = 4,
        OppositeSex = 5,
    }

    /// <summary>
    /// Where a guide step's TargetPath points: "row&col" on the game grid, or a path under the UI root.
    /// </summary>
    public enum TargetType {
        GameGrid,
        GameUI,
    }

    public enum ShowType {
        None,
        Clone,
        Mask,
    }
}
