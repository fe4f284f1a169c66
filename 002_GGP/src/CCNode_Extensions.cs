public static class CCNode_Extensions
{
    public static void removeFromParentAndCleanup(CCNode node, bool cleanup)
    {
        node.removeFromParentAndCleanup(cleanup);
    }
}
